namespace Welrotec.Web.Data.ViewModels.Beacons
{
    /// <summary>
    /// A beacon target whose virtual cluster servers are scanned for IBM PVU.
    /// </summary>
    public class VirtualClusterServerTargets
    {
        public int? TargetId { get; set; }
    }
}
