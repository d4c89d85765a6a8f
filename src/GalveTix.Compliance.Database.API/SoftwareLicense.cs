using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A software licence.
    /// </summary>
    public class SoftwareLicense : DatabaseObject
    {
        [Key]
        public int SoftwareLicenseID { get; set; }
    }
}
