namespace GalveTix.Compliance.Logic.Core.Impl.IBMPVUScan
{
    /// <summary>
    /// Names shared by the IBM PVU scanning parts of the beacon policy.
    /// </summary>
    public static class IBMPVUScanConstants
    {
        /// <summary>
        /// The name of the beacon target that holds the virtual cluster servers scanned for IBM PVU;
        /// an internal target that the virtual cluster server drop-down offers all the same.
        /// </summary>
        public const string c_VirtualClusterServerIBMPVUScanTargetName = "Virtual Cluster Servers";
    }
}
