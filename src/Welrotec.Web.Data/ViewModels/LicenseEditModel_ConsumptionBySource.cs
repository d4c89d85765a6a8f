namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// Part of LicenseEditModel: consumption by source.
    /// </summary>
    public class LicenseEditModel_ConsumptionBySource
    {
        public int ConsumedFromILMT { get; set; }

        public int ConsumedFromOther { get; set; }
    }
}
