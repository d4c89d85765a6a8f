namespace Welrotec.Web.Data.ViewModels.Beacons
{
    /// <summary>
    /// A property that an inventory beacon reported about itself.
    /// </summary>
    public class BeaconPropertyValueModel
    {
        public int BeaconID { get; set; }

        public string KeyName { get; set; }

        public string Value { get; set; }
    }
}
