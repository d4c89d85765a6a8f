using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Data.ViewModels.Beacons
{
    /// <summary>
    /// A group of inventory beacons as it is edited, with the changes to its beacons and targets.
    /// </summary>
    public class BeaconGroupEditModel
    {
        public BeaconGroupEditModel()
        {
            BeaconGroupBeaconsChanges = new ListChanges<int>();
            BeaconGroupTargetsChanges = new ListChanges<int>();
        }

        public int BeaconGroupID { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public ListChanges<int> BeaconGroupBeaconsChanges { get; set; }

        public ListChanges<int> BeaconGroupTargetsChanges { get; set; }
    }
}
