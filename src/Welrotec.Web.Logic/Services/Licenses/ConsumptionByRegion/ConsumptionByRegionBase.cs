/*
 * Builds a per-region PVU consumption breakdown for a license and stores it on the license edit
 * model. Build first loads the region names. It then adds a sub-capacity heading and, unless the
 * license allows sub-capacity from non-ILMT sources, a full-capacity heading, each with one row
 * per region matched against lazily loaded consumption rows. Subclasses supply the header texts,
 * the consumption query and the place where the finished breakdown is stored. The region list,
 * cached rows and reporting period start are shared by every step, so Build runs them in a fixed
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.Licenses.PVU;
using GalveTix.Compliance.Database.API;

namespace Welrotec.Web.Logic.Services.Licenses.ConsumptionByRegion
{
    public abstract class ConsumptionByRegionBase
    {

        protected ConsumptionBreakdown _ConsumptionBreakdown;
        private Dictionary<int, string> _RegionsDictionary = new Dictionary<int, string>();
        private DateTime? _PVUReportStartPeriod = null;
        private IEnumerable<PvuConsumptionByRegionModel> _Consumptions = null;

        protected IComplianceDatabaseLayer DatabaseLayer { get; private set; }
        protected LicenseEditModel LicenseModel { get; private set; }

        protected abstract string SubCapHeader { get; }
        protected abstract string FullCapHeader { get; }
        protected abstract string Title { get; }
        protected abstract string Summary { get; }

        /// <summary>
        /// The value is loaded on first read from the stored procedure. A null result is not
        /// cached, so each later read runs the procedure again.
        /// </summary>
        protected DateTime? PVUReportStartPeriod
        {
            get
            {
                if (_PVUReportStartPeriod == null)
                {
                    _PVUReportStartPeriod = GetPeriodStartDate();
                }
                return _PVUReportStartPeriod;
            }
        }

        /// <summary>
        /// The rows are queried once through the subclass and reused for every region and both
        /// sections.
        /// </summary>
        private IEnumerable<PvuConsumptionByRegionModel> Consumptions
        {
            get
            {
                if (_Consumptions == null)
                {
                    _Consumptions = GetAllConsumptions();
                }
                return _Consumptions;
            }
        }

        private bool ShowFullCapacityConsumption
        {
            get
            {
                return !this.LicenseModel.UseRights.AllowIBMPVUSubCapacityFromNonILMT;
            }
        }

        public ConsumptionByRegionBase(IComplianceDatabaseLayer databaseLayer, LicenseEditModel model)
        {
            DatabaseLayer = databaseLayer;
            LicenseModel = model;
        }

        /// <summary>
        /// Each call creates a new breakdown, so calling Build again replaces the result rather
        /// than extending it. Regions must be loaded before the sections are built. The breakdown
        /// is handed to the model last, after its title and summary are set.
        /// </summary>
        public void Build()
        {
            _ConsumptionBreakdown = new ConsumptionBreakdown();
            _RegionsDictionary = GetRegions();
            BuildSection(SubCapHeader, true);
            if (ShowFullCapacityConsumption)
                BuildSection(FullCapHeader, false);
            UpdateLicenseModelWithPvuValues();
            BuildConsumptionRegion();
        }

        private void UpdateLicenseModelWithPvuValues()
        {
            this.LicenseModel.Compliance.EntitlementConsumptionSection.ReportingPeriodStartDate = this.PVUReportStartPeriod;
        }

        private void BuildSection(string title, bool isSubCapSection)
        {
            bool isEligibleInventory = IsEligibleInventory(isSubCapSection);
            var pvuConsumptionWithPeakDates = GetConsumptionWithPeakDates();
            var consumptionBreakdownHeading = GetConsumptionBreakdownHeading(title);

            foreach (KeyValuePair<int, string> region in _RegionsDictionary)
            {
                PvuConsumptionByRegionModel consumption = GetConsumptionForRegion(region.Key, isEligibleInventory);
                PvuConsumptionWithPeakDate consumptionWithDate = GetConsumptionWithDateForRegion(pvuConsumptionWithPeakDates, region.Key, isEligibleInventory);
                int PvuConsumption = GetPvuConsumption(consumption);
                // The total runs across both sections. For example, a region with 10 sub-capacity
                // and 15 full-capacity points adds 25 when the full-capacity heading is shown.
                _ConsumptionBreakdown.TotalConsumptionValue += PvuConsumption;
                DateTime? consumptionPeakDate = GetConsumptionPeakDate(consumptionWithDate);

                consumptionBreakdownHeading.RowValues.Add(new ConsumptionBreakdownValueRow()
                {
                    Text = region.Value,
                    ConsumptionValue = PvuConsumption,
                    HasAlert = (consumption == null) ? false : consumption.HasAlert,
                    DateValue = consumptionPeakDate,
                    Operation = ConsumptionBreakdownOperation.None
                });
            }
            _ConsumptionBreakdown.Headings.Add(consumptionBreakdownHeading);
            _ConsumptionBreakdown.SupportsCollapsible = true;
        }

        /// <summary>
        /// SingleOrDefault throws if two rows share a region and an eligibility flag. A region with
        /// no row yields null, which becomes a row with zero consumption and no alert.
        /// </summary>
        private PvuConsumptionByRegionModel GetConsumptionForRegion(int regionId, bool isElgibleInventory)
        {
            return this.Consumptions.SingleOrDefault(p => p.RegionID == regionId && p.IsEligibleInventory == isElgibleInventory);
        }

        private PvuConsumptionWithPeakDate GetConsumptionWithDateForRegion(List<PvuConsumptionWithPeakDate> consumptions, int regionId, bool isElgibleInventory)
        {
            return consumptions.SingleOrDefault(p => p.RegionID == regionId && p.IsEligibleInventory == isElgibleInventory);
        }

        private int GetPvuConsumption(PvuConsumptionByRegionModel model)
        {
            if (model == null)
            {
                return 0;
            }
            return model.Consumed;
        }

        /// <summary>
        /// Only eligible-inventory rows carry a peak date, so every row in the full-capacity
        /// section gets null.
        /// </summary>
        private DateTime? GetConsumptionPeakDate(PvuConsumptionWithPeakDate model)
        {
            DateTime? consumptionPeakDate = null;
            if (model != null && model.IsEligibleInventory)
            {
                consumptionPeakDate = model.PeakDate;
            }
            return consumptionPeakDate;
        }

        /// <summary>
        /// The cached rows are returned only when they are a List of peak-date rows. Otherwise an
        /// empty list is returned, and every region's peak date is then null.
        /// </summary>
        private List<PvuConsumptionWithPeakDate> GetConsumptionWithPeakDates()
        {
            List<PvuConsumptionWithPeakDate> consumptions = new List<PvuConsumptionWithPeakDate>();
            if (this.Consumptions is List<PvuConsumptionWithPeakDate>)
            {
                consumptions = this.Consumptions as List<PvuConsumptionWithPeakDate>;
            }
            return consumptions;
        }

        /// <summary>
        /// The result equals isSubCapSection: the sub-capacity section matches eligible rows and
        /// the full-capacity section matches ineligible ones.
        /// </summary>
        private bool IsEligibleInventory(bool isSubCapSection)
        {
            return isSubCapSection || (isSubCapSection && ShowFullCapacityConsumption);
        }

        private ConsumptionBreakdownHeading GetConsumptionBreakdownHeading(string title)
        {
            // When only the sub-capacity section is shown, the heading gets no text.
            return new ConsumptionBreakdownHeading() { Text = (ShowFullCapacityConsumption) ? title : null };
        }

        private void BuildConsumptionRegion()
        {
            _ConsumptionBreakdown.HeadingText = Title;
            _ConsumptionBreakdown.AggregationText = Summary;
            AddSectionToModel();
        }

        protected abstract void AddSectionToModel();

        /// <summary>
        /// Runs the procedure with two output parameters and returns only the start time. A value
        /// that is not a DateTime comes back as null.
        /// </summary>
        protected virtual DateTime? GetPeriodStartDate()
        {
            string sprocName = "PVULicenseReconcileGetCurrentPeriod";
            SprocParameter p1 = new SprocParameter("@StartTime") { DbType = DBColumnType.DateTime, Direction = SprocParameterDirection.Output };
            SprocParameter p2 = new SprocParameter("@EndTime") { DbType = DBColumnType.DateTime, Direction = SprocParameterDirection.Output };
            SprocParameter[] parameters = new SprocParameter[] { p1, p2 };
            ((Session)this.DatabaseLayer.Session).ExecuteSprocParametrized(sprocName, parameters);
            return (((OperandValue)p1).Value) as DateTime?;
        }

        protected virtual Dictionary<int, string> GetRegions()
        {
            // ToDictionary throws on a duplicate RegionID.
            var regions = this.DatabaseLayer.Session.Query<RegionI18N>().OrderByDescending(p => p.RegionID).ToDictionary(p => p.RegionID, p => p.DefaultValue);
            // Key 0 is set to the unknown-region label, replacing any stored name. As a result,
            // each breakdown has a row for region 0 labelled as unknown.
            regions[0] = Properties.Resources.ConsumptionByRegion_UnknownRegion;
            return regions;
        }

        protected abstract IEnumerable<PvuConsumptionByRegionModel> GetAllConsumptions();
    }
}
