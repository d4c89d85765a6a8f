namespace Welrotec.Web.Data.ViewModels.Beacons
{
    /// <summary>
    /// A beacon target whose devices are scanned for IBM PVU.
    /// </summary>
    public class IBMPVUManagedTarget
    {
        public int? TargetId { get; set; }
    }
}
