// Stand-in for the inventory manager's SQL Server database (beside the compliance database stand-in in
// stubs/ComplianceDatabase): one of its tables, whose rows the inventory agents and beacons report. The
// program reads it only through the database's views (see ComplianceDatabase.Devices.cs).
using System;
using DevExpress.Xpo;

namespace GalveTix.Compliance.Database.Impl.Inventory
{
    /// <summary>
    /// A file that a computer's inventory reports.
    /// </summary>
    public class InventoryFileEvidence
    {
        [Key(true)]
        public int FileEvidenceID { get; set; }

        public int ComputerID { get; set; }

        public string FileName { get; set; }

        public string Path { get; set; }

        public string Version { get; set; }
    }
}
