// Stand-in for the inventory manager's SQL Server database (beside the compliance database stand-in in
// stubs/ComplianceDatabase): one of its tables, whose rows the inventory agents and beacons report. The
// program reads it only through the database's views (see ComplianceDatabase.Devices.cs).
using System;
using DevExpress.Xpo;

namespace GalveTix.Compliance.Database.Impl.Inventory
{
    /// <summary>
    /// An object of a hardware class (such as a processor) that a computer's inventory reports.
    /// </summary>
    public class InventoryHardwareObject
    {
        [Key(true)]
        public int HardwareObjectID { get; set; }

        public int ComputerID { get; set; }

        public string ClassName { get; set; }

        public string Name { get; set; }
    }
}
