using System.Collections.Generic;
using Welrotec.Web.Data.ViewModels.Beacons;

namespace Welrotec.Web.Data.ViewModels.SystemHealth
{
    /// <summary>
    /// The inventory beacons widget of the system health page: the beacons' issues, connections to check and uploads waiting.
    /// </summary>
    public class BeaconStatusWidgetModel
    {
        public bool BeaconsConfigured { get; set; }

        public List<BeaconIssueListModel> BeaconIssues { get; set; }

        public int CheckBeaconConnectionCount { get; set; }

        public int TotalBeacons { get; set; }

        public int TotalFilesPendingUpload { get; set; }

        public long TotalDataPendingUpload { get; set; }

        public string OldestPendingUpload { get; set; }
    }
}
