using Welrotec.Beacon.Data.PolicyModel;

namespace GalveTix.Compliance.Logic.Core.Impl
{
    /// <summary>
    /// The policy that the inventory beacons follow: its targets.
    /// </summary>
    public interface IBeaconPolicyLogic
    {
        /// <summary>
        /// The targets of the policy, as stored.
        /// </summary>
        TargetCollection GetAllTargets();
    }
}
