// Stand-in for the inventory manager's SQL Server database (beside the compliance database stand-in in
// stubs/ComplianceDatabase): one of its tables, whose rows the inventory agents report. The program reads
// it only through dbo.List_SoftwareUsageRecords (see ComplianceDatabase.Sap.cs).
using System;
using DevExpress.Xpo;

namespace GalveTix.Compliance.Database.Impl.Inventory
{
    /// <summary>
    /// A use of an application on a computer by a user, reported by the computer's inventory agent.
    /// </summary>
    public class InventorySoftwareUsage
    {
        [Key(true)]
        public int SoftwareUsageID { get; set; }

        public int ComputerID { get; set; }

        public string UserName { get; set; }

        public string FileName { get; set; }

        public DateTime UsageDate { get; set; }

        public int UsageMinutes { get; set; }
    }
}
