namespace Welrotec.Web.Data.ViewModels.Beacons
{
    /// <summary>
    /// Which directories of a platform the file scan covers.
    /// </summary>
    public enum FileScanOption
    {
        None,

        Everything,

        Custom
    }
}
