namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// An inventory beacon.
    /// </summary>
    public class Beacon : GalveTix.Database.API.DatabaseObject
    {
        [DevExpress.Xpo.Key(true)]
        public int BeaconID { get; set; }

        public System.Guid BeaconUID { get; set; }

        public string BeaconName { get; set; }
    }
}
