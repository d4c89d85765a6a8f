namespace Welrotec.Web.Data.ViewModels.Beacons.IMSettings
{
    /// <summary>
    /// An inventory beacon of a beacon group.
    /// </summary>
    public class BeaconGroupBeaconsListModel
    {
        public int BeaconID { get; set; }

        public string BeaconName { get; set; }
    }
}
