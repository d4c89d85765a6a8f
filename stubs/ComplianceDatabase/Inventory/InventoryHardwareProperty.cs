// Stand-in for the inventory manager's SQL Server database (beside the compliance database stand-in in
// stubs/ComplianceDatabase): one of its tables, whose rows the inventory agents and beacons report. The
// program reads it only through the database's views (see ComplianceDatabase.Devices.cs).
using System;
using DevExpress.Xpo;

namespace GalveTix.Compliance.Database.Impl.Inventory
{
    /// <summary>
    /// A property of a reported hardware object, with its value.
    /// </summary>
    public class InventoryHardwareProperty
    {
        [Key(true)]
        public int HardwarePropertyID { get; set; }

        public int HardwareObjectID { get; set; }

        public string PropertyName { get; set; }

        public string PropertyValue { get; set; }
    }
}
