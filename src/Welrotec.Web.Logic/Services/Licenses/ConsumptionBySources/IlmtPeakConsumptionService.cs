/*
 * Builds the peak consumption breakdown by source for a license, using totals already on the
 * license model and no database query. One heading holds two rows, ILMT and other sources, and the
 * aggregate is their sum. The finished breakdown is stored on the model's consumption-by-sources
 * section.
 */
using System.Collections.Generic;
using Welrotec.Web.Data.ViewModels;
using GalveTix.Compliance.Database.API;

namespace Welrotec.Web.Logic.Services.Licenses.ConsumptionBySources
{
    public class IlmtPeakConsumptionService
    {
        protected IComplianceDatabaseLayer DatabaseLayer { get; private set; }
        protected LicenseEditModel LicenseModel { get; private set; }
        protected ConsumptionBreakdown _consumptionBreakdown;

        public IlmtPeakConsumptionService(IComplianceDatabaseLayer databaseLayer, LicenseEditModel model)
        {
            DatabaseLayer = databaseLayer;
            LicenseModel = model;
        }
        public void Build()
        {

            // Each Build starts from a fresh breakdown and headings list, so repeated calls
            // replace the stored result instead of adding rows.
            _consumptionBreakdown = new ConsumptionBreakdown();
            _consumptionBreakdown.HeadingText = Properties.Resources.ConsumptionBySources_PeakConsumption_HeadingText;
            _consumptionBreakdown.Headings = new List<ConsumptionBreakdownHeading>();

            ConsumptionBreakdownHeading headingIlmt = new ConsumptionBreakdownHeading();
            _consumptionBreakdown.Headings.Add(headingIlmt);

            headingIlmt.RowValues.Add(new ConsumptionBreakdownValueRow()
            {
                Text = Properties.Resources.ConsumptionBySources_PeakConsumption_IlmtText,
                ConsumptionValue = this.LicenseModel.ConsumptionBySource.ConsumedFromILMT,
                Operation = ConsumptionBreakdownOperation.None
            });

            headingIlmt.RowValues.Add(new ConsumptionBreakdownValueRow()
            {
                Text = Properties.Resources.ConsumptionBySources_PeakConsumption_OtherSourcesText,
                ConsumptionValue = this.LicenseModel.ConsumptionBySource.ConsumedFromOther,
                Operation = ConsumptionBreakdownOperation.None
            });

            _consumptionBreakdown.AggregationText = Properties.Resources.ConsumptionBySources_PeakConsumption_AggregationText;

            // For example, 120 from ILMT and 30 from other sources give a total of 150.
            _consumptionBreakdown.TotalConsumptionValue = this.LicenseModel.ConsumptionBySource.ConsumedFromILMT
                + this.LicenseModel.ConsumptionBySource.ConsumedFromOther;

            // The breakdown cannot be collapsed, and its initial expanded state is off.
            _consumptionBreakdown.SupportsCollapsible = false;
            _consumptionBreakdown.InitialExpandedState = false;

            this.LicenseModel.Compliance.EntitlementConsumptionSection.ConsumptionBySources.Peaks = _consumptionBreakdown;

        }

    }
}
