/*
 * Carries one licence row for a licence search: its ID, integer type, name, publisher, version,
 * edition and purchased count.
 */
namespace Welrotec.Web.Data.ViewModels.Purchases
{
    public class LicenseSearchModel
    {
        public int SoftwareLicenseID { get; set; }

        public int Type { get; set; }

        public string Name { get; set; }

        public string Publisher { get; set; }

        public string Version { get; set; }

        public string Edition { get; set; }

        public int Purchased { get; set; }
    }
}
