using System;
using System.Collections.Generic;
using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Data.ViewModels.Beacons
{
    /// <summary>
    /// An inventory beacon in the list of beacons, with its activity and policy status.
    /// </summary>
    public class BeaconListModel
    {
        public int BeaconID { get; set; }

        public string BeaconName { get; set; }

        public bool IsEnabled { get; set; }

        public int ActivityStatusID { get; set; }

        public DateTime LastKnownActivityTime { get; set; }

        public int CurrentPolicyRevisionNo { get; set; }

        public string BeaconStatus { get; set; }

        public string PolicyStatus { get; set; }

        public List<NotificationModel> Notifications { get; set; }
    }
}
