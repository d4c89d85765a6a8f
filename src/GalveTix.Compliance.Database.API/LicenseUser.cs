using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A user account of a database instance, such as an Oracle user, by its name; <see cref="InstanceUser"/> holds it per instance.
    /// </summary>
    public class LicenseUser : DatabaseObject
    {
        [Key(true)]
        public int LicenseUserID { get; set; }

        public string UserName { get; set; }

        public string LicenseUserLogin { get; set; }

        public string Description { get; set; }
    }
}
