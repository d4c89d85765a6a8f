using System;
using System.Collections.Generic;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// The names by which an inventory connection is shown.
    /// </summary>
    public class InventoryConnectionNameModel
    {
        public string BeaconName { get; set; }

        public string ConnectionName { get; set; }

        public int ConnectionTypeID { get; set; }

        public bool IsRemote { get; set; }

        public DateTime? LastImportDate { get; set; }
    }
}
