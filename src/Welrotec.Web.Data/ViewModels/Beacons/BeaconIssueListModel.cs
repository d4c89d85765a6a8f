using System;

namespace Welrotec.Web.Data.ViewModels.Beacons
{
    /// <summary>
    /// An enabled inventory beacon that has not been in contact for a day.
    /// </summary>
    public class BeaconIssueListModel
    {
        public int BeaconID { get; set; }

        public string BeaconName { get; set; }

        public DateTime? LastKnownActivityTime { get; set; }
    }
}
