namespace Welrotec.Web.Data.ViewModels.Beacons
{
    /// <summary>
    /// The files that the inventory beacons hold waiting for upload.
    /// </summary>
    public class BeaconPropertiesStatusWidgetModel
    {
        public int TotalFilesWaiting { get; set; }

        public long OldestPending { get; set; }

        public long TotalFileSize { get; set; }
    }
}
