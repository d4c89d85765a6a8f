namespace Welrotec.Web.Data.ViewModels.Beacons
{
    /// <summary>
    /// A group of inventory beacons in the list of groups.
    /// </summary>
    public class BeaconGroupsListModel
    {
        public int BeaconGroupID { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }
    }
}
