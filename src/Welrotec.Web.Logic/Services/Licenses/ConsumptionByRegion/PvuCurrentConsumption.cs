/*
 * Fills the current-consumption variant of the per-region PVU breakdown. It reads the license's
 * consumption rows through a table function and stores the finished breakdown as the model's
 * current consumption by region.
 */
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpo;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.Licenses.PVU;
using GalveTix.Compliance.Database.API;

namespace Welrotec.Web.Logic.Services.Licenses.ConsumptionByRegion
{
    public class PvuCurrentConsumption : ConsumptionByRegionBase
    {
        public PvuCurrentConsumption(IComplianceDatabaseLayer databaseLayer, LicenseEditModel model)
            : base(databaseLayer, model)
        {
        }

        protected override string SubCapHeader
        {
            get { return Properties.Resources.ConsumptionByRegion_CurrentConsumption_SubCapHeading; }
        }

        protected override string FullCapHeader
        {
            get { return Properties.Resources.ConsumptionByRegion_FullCapHeading; }
        }

        protected override string Title
        {
            get { return Properties.Resources.ConsumptionByRegion_CurrentConsumption_HeadingText; }
        }

        protected override string Summary
        {
            get { return Properties.Resources.ConsumptionByRegion_CurrentConsumption_AggregationText; }
        }

        protected override void AddSectionToModel()
        {
            LicenseModel.Compliance.EntitlementConsumptionSection.ConsumptionByRegion.Current = _ConsumptionBreakdown;
        }

        /// <summary>
        /// A format string whose single placeholder receives the license's SoftwareLicenseID.
        /// </summary>
        public const string c_CurrentTable = "TableSoftwareLicensePVUPointsConsumedPerHostSCDTotalsCurrentUser({0})";

        protected override IEnumerable<PvuConsumptionByRegionModel> GetAllConsumptions()
        {
            this.DatabaseLayer.Session.OverrideTableName<PvuConsumptionByRegionModel>(c_CurrentTable, LicenseModel.SoftwareLicenseID);
            // ToArray loads the rows once so the base class can search them for every region.
            // Because the result is an array, the base class finds no peak-date list and leaves
            // every peak date null.
            return this.DatabaseLayer.Session.Query<PvuConsumptionByRegionModel>().ToArray();
        }
    }
}
