using Welrotec.Beacon.Data.PolicyModel;

namespace GalveTix.Compliance.Logic.Core.Impl
{
    /// <summary>
    /// The policy that the inventory beacons follow: its targets and its revision.
    /// </summary>
    public interface IBeaconPolicyLogic
    {
        /// <summary>
        /// The targets of the policy, as stored.
        /// </summary>
        TargetCollection GetAllTargets();

        /// <summary>
        /// Raises the policy's revision, so that the beacons download the changed policy.
        /// </summary>
        void IncrementRevision();
    }
}
