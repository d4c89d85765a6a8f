using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A user of an Oracle instance as the instance's edit saves it: the row's change in its modify state.
    /// </summary>
    public class InstanceUserInfo : DatabaseObject
    {
        public int LicenseUserID { get; set; }

        public int InstanceID { get; set; }

        public string LicenseUserLogin { get; set; }

        public string Description { get; set; }

        public int Quantity { get; set; }
    }
}
