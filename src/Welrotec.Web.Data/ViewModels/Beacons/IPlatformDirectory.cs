namespace Welrotec.Web.Data.ViewModels.Beacons
{
    /// <summary>
    /// A directory of a platform that the inventory agent scans for files, or leaves out.
    /// </summary>
    public interface IPlatformDirectory
    {
        string Name { get; set; }
    }
}
