namespace Welrotec.Web.Data.ViewModels.Purchases
{
    /// <summary>
    /// The message that a licence made from a SKU gets another licence type than the SKU's.
    /// </summary>
    public class SkuLicenseFailoverMessage
    {
        public string Message { get; set; }
    }
}
