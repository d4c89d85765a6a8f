namespace Welrotec.Web.Data.ViewModels.Beacons
{
    /// <summary>
    /// An inventory beacon found for a beacon group.
    /// </summary>
    public class BeaconSearchModel
    {
        public int BeaconID { get; set; }

        public string BeaconName { get; set; }
    }
}
