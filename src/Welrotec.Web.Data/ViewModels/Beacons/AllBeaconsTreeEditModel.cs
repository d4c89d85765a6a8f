namespace Welrotec.Web.Data.ViewModels.Beacons
{
    /// <summary>
    /// An inventory beacon in the tree of beacons, under the beacon it reports to.
    /// </summary>
    public class AllBeaconsTreeEditModel
    {
        public string TreeKey { get; set; }

        public string TreeParentKey { get; set; }

        public string TreeName { get; set; }

        public int BeaconID { get; set; }
    }
}
