namespace Welrotec.Web.Data.ViewModels.Beacons.IMSettings
{
    /// <summary>
    /// A beacon target served by a beacon group.
    /// </summary>
    public class BeaconGroupTargetsListModel
    {
        public int TargetID { get; set; }

        public string TargetName { get; set; }
    }
}
