namespace Welrotec.Web.Data.ViewModels.Purchases
{
    public class LicenseSearchModel
    {
        public int SoftwareLicenseID { get; set; }

        public int Type { get; set; }
    }
}
