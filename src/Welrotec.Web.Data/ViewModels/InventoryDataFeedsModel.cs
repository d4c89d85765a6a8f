/*
 * Besides its ID and names, a row holds its feed, source and connection types, its primary and
 * remote flags, the beacon's name and its last import end.
 */
using System;
using System.Collections.Generic;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// An inventory connection (data feed) as the data inputs list shows it.
    /// </summary>
    public class InventoryDataFeedsModel
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string ConnectionName { get; set; }

        public string FeedType { get; set; }

        public string SourceType { get; set; }

        public int ConnectionTypeID { get; set; }

        public bool IsPrimary { get; set; }

        public bool IsRemote { get; set; }

        public bool TestConnection { get; set; }

        public string BeaconName { get; set; }

        /// <summary>
        /// Nullable, so a connection may have no recorded import end.
        /// </summary>
        public DateTime? LastImportEnded { get; set; }

        /// <summary>
        /// Flags for what may be done with the row: delete it or change whether it is enabled.
        /// </summary>
        public bool CanDelete { get; set; }

        public bool CanChangeEnableState { get; set; }
    }
}
