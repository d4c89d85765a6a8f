namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A product of the product's licence, with whether the licence subscribes to it.
    /// </summary>
    public class FNMPLicenseProductModel
    {
        public string ProductName { get; set; }

        public bool IsSubscribed { get; set; }

        public string Description { get; set; }

        public int SortOrder { get; set; }
    }
}
