namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// The licence's consumption by the source of its inventory.
    /// </summary>
    public class LicenseEditModel_ConsumptionBySources
    {
        public ConsumptionBreakdown Peaks { get; set; }
    }
}
