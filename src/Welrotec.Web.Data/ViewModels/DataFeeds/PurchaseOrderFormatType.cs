namespace Welrotec.Web.Data.ViewModels.DataFeeds
{
    public enum PurchaseOrderFormatType
    {
        Standard = 0,

        /// <summary>
        /// The standard format, whose columns past the required ones are optional.
        /// </summary>
        PurchaseOrderFormatOptionalFields = Standard,

        IBM = 1,

        /// <summary>
        /// The IBM format: an IBM Passport Advantage purchase report.
        /// </summary>
        IBMPassportAdvantage = IBM
    }
}
