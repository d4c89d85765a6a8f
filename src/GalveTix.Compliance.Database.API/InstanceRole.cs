using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A role an Oracle instance has (primary, standby...).
    /// </summary>
    public class InstanceRole : DatabaseObject
    {
        [Key]
        public int InstanceRoleID { get; set; }

        public string ResourceName { get; set; }

        public string DefaultValue { get; set; }
    }
}
