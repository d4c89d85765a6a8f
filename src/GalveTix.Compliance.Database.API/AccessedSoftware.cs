using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// An access of an application by a user, as access inventory found it.
    /// </summary>
    public class AccessedSoftware : DatabaseObject
    {
        [Key(true)]
        public int AccessedSoftwareID { get; set; }

        public int SoftwareTitleID { get; set; }

        public int ComplianceUserID { get; set; }
    }
}
