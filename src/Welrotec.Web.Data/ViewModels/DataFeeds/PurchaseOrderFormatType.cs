namespace Welrotec.Web.Data.ViewModels.DataFeeds
{
    public enum PurchaseOrderFormatType
    {
        Standard,
        PurchaseOrderFormatOptionalFields,
        IBM
    }
}
