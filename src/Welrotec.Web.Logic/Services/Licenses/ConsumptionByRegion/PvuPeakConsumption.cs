using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpo;
using Welrotec.Web.Data;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.Licenses.PVU;
using Welrotec.Web.Logic.Properties;
using GalveTix.Compliance.Database.API;

// ReSharper disable once CheckNamespace
namespace Welrotec.Web.Logic.Services.Licenses.ConsumptionByRegion
{
	/// <summary>
	/// Simple class to calculate the peak consumptions for PVU licenses.
	/// </summary>
	public class PvuPeakConsumption : ConsumptionByRegionBase
	{
		/// <summary>
		/// The name of the table holding the peaks <see cref="PvuConsumptionByRegionModel" />
		/// </summary>
		public const string c_PeakTable = "TableSoftwareLicensePVUPointsPeakPerHostSCDTotalsCurrentUser({0})";

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="databaseLayer"></param>
		/// <param name="model"></param>
		public PvuPeakConsumption(IComplianceDatabaseLayer databaseLayer, LicenseEditModel model) : base(databaseLayer, model)
		{}

		/// <summary>
		/// <see cref="ConsumptionByRegionBase.SubCapHeader" />
		/// </summary>
		protected override string SubCapHeader
		{
			get { return Resources.ConsumptionByRegion_PeakConsumption_SubCapHeading; }
		}

		/// <summary>
		/// <see cref="ConsumptionByRegionBase.FullCapHeader" />
		/// </summary>
		protected override string FullCapHeader
		{
			get { return Resources.ConsumptionByRegion_FullCapHeading; }
		}

		/// <summary>
		/// <see cref="ConsumptionByRegionBase.Title" />
		/// </summary>
		protected override string Title
		{
			get { return Resources.ConsumptionByRegion_PeakConsumption_HeadingText; }
		}

		/// <summary>
		/// <see cref="ConsumptionByRegionBase.Summary" />
		/// </summary>
		protected override string Summary
		{
			get
			{
				// Without a start period the date-free text is used, so a missing date is never
				// formatted into the summary.
				if (!PVUReportStartPeriod.HasValue)
					return Resources.ConsumptionByRegion_PeakConsumption_AggregationTextFormat_WithoutDate;
				return string.Format(Resources.ConsumptionByRegion_PeakConsumption_AggregationTextFormat, PVUReportStartPeriod);
			}
		}

		/// <summary>
		/// <see cref="ConsumptionByRegionBase.AddSectionToModel" />
		/// </summary>
		protected override void AddSectionToModel()
		{
			// Overwrites any earlier Peaks value on the model with this instance's breakdown.
			LicenseModel.Compliance.EntitlementConsumptionSection.ConsumptionByRegion.Peaks = _ConsumptionBreakdown;
		}

		/// <summary>
		/// Holds whether the peak dates are within the current capacity period. If not then 0 pvus used for that region.
		/// </summary>
		/// <returns></returns>
		protected override IEnumerable<PvuConsumptionByRegionModel> GetAllConsumptions()
		{
			// The peak table function takes this license's id as its only argument. The override
			// is set before either query is built, so the consumption query below reads from that
			// function.
			DatabaseLayer.Session.OverrideTableName<PvuConsumptionByRegionModel>(c_PeakTable, LicenseModel.SoftwareLicenseID);

			var consumptionsByRegion = DatabaseLayer.Session.Query<PvuConsumptionByRegionModel>();
			// The join key adds this model's license id. A consumption row survives only when the
			// peak data has a row for the same region and this license, so regions without a peak
			// row are dropped. A region with several peak rows appears once per row. ToList runs
			// the query here rather than when the caller enumerates.
			var peaksByRegion = DatabaseLayer.Session.Query<SoftwareLicensePVURegionPeakCalculated>();

			// Map the results from the pvu peak view to the expected peak calculated table
			return consumptionsByRegion.Join(
				peaksByRegion, 
				(cbr) => new { cbr.RegionID, SoftwareLicenseID = LicenseModel.SoftwareLicenseID }, 
				(slprpc) => new { slprpc.RegionID, slprpc.SoftwareLicenseID }, 
				(cbr, slprpc) => new PvuConsumptionWithPeakDate
				{
					RegionID = cbr.RegionID, 
					Consumed = cbr.Consumed, 
					IsEligibleInventory = cbr.IsEligibleInventory, 
					PeakDate = slprpc.PeakDate,
				}).ToList();
		}
	}
}
