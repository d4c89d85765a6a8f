using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Core.Persistence;

namespace Welrotec.Web.Data.ViewModels.Beacons
{
    /// <summary>
    /// An inventory beacon as it is edited: its overview, the changes to its subnets, and its notifications.
    /// </summary>
    public class BeaconPropertiesEditModel : IEditObject
    {
        public BeaconPropertiesEditModel()
        {
            Overview = new BeaconOverviewModel();
            Subnets = new ListChanges<int>();
            Notifications = new List<NotificationModel>();
        }

        [Key]
        public int BeaconId { get; set; }

        public BeaconOverviewModel Overview { get; set; }

        public ListChanges<int> Subnets { get; set; }

        public List<NotificationModel> Notifications { get; set; }
    }
}
