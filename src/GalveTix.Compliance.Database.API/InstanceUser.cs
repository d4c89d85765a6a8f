/*
 * Maps one row of Oracle instance users: a licence user on an instance, with a quantity and
 * account data.
 */
using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A user of an Oracle instance counted by a licence.
    /// </summary>
    public class InstanceUser : DatabaseObject
    {
        /// <summary>
        /// The key is generated on save, so a new row reads 0 here until then.
        /// </summary>
        [Key(true)]
        public int InstanceUserID { get; set; }

        /// <summary>
        /// Properties ending in Nullable hold null where the row has no value for that column.
        /// </summary>
        public string AccountStatusNullable { get; set; }

        public DateTime? CreationDateNullable { get; set; }

        public int InstanceID { get; set; }

        public bool IsManualUser { get; set; }

        public DateTime? LastLogonDateNullable { get; set; }

        public int LicenseUserID { get; set; }

        public int Quantity { get; set; }

        public int? TempTablespaceNullable { get; set; }
    }
}
