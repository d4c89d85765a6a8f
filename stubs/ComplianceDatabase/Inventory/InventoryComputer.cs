// Stand-in for the inventory manager's SQL Server database (beside the compliance database stand-in in
// stubs/ComplianceDatabase): one of its tables, whose rows the inventory agents and beacons report. The
// program reads it only through the database's views (see ComplianceDatabase.Devices.cs).
using System;
using DevExpress.Xpo;

namespace GalveTix.Compliance.Database.Impl.Inventory
{
    /// <summary>
    /// A computer of the inventory manager, with when its inventory was last reported.
    /// </summary>
    public class InventoryComputer
    {
        [Key]
        public int ComputerID { get; set; }

        public DateTime? HardwareReportDate { get; set; }

        public DateTime? SoftwareReportDate { get; set; }
    }
}
