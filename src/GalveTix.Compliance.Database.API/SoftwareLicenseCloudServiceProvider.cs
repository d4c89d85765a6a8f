using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A cloud service provider on which a licence may be used.
    /// </summary>
    public class SoftwareLicenseCloudServiceProvider : DatabaseObject
    {
        [Key(true)]
        public int SoftwareLicenseCloudServiceProviderID { get; set; }

        public int CloudServiceProviderID { get; set; }

        public int SoftwareLicenseID { get; set; }
    }
}
