using System;

namespace Welrotec.Web.Data.ViewModels.SystemHealth
{
    /// <summary>
    /// An inventory data feed (an inventory connection) as the system health page lists it: its name, source type and last import.
    /// </summary>
    public class InventoryDataFeed
    {
        public int ComplianceConnectionID { get; set; }

        public string ConnectionName { get; set; }

        public string SourceTypeInternal { get; set; }

        public DateTime? LastImportEnded { get; set; }
    }
}
