using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A user of an Oracle instance counted by a licence.
    /// </summary>
    public class InstanceUser : DatabaseObject
    {
        [Key(true)]
        public int InstanceUserID { get; set; }

        public int? AccountStatusNullable { get; set; }

        public int? CreationDateNullable { get; set; }

        public int InstanceID { get; set; }

        public bool IsManualUser { get; set; }

        public int? LastLogonDateNullable { get; set; }

        public int LicenseUserID { get; set; }

        public int Quantity { get; set; }

        public int? TempTablespaceNullable { get; set; }
    }
}
