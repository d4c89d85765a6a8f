namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A product, as the product search shows it.
    /// </summary>
    public class ProductSearchModel
    {
        public int SoftwareTitleProductID { get; set; }

        public string Product { get; set; }

        public string Publisher { get; set; }

        public bool IsLocal { get; set; }
    }
}
