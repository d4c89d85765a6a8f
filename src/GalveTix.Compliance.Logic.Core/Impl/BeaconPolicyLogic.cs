using System.Linq;
using GalveTix.Compliance.Database.API;
using Welrotec.Beacon.Data.PolicyModel;

namespace GalveTix.Compliance.Logic.Core.Impl
{
    /// <summary>
    /// The beacon policy, read from the compliance database.
    /// </summary>
    public class BeaconPolicyLogic : IBeaconPolicyLogic
    {
        private readonly IComplianceDatabaseLayer m_DatabaseLayer;

        public BeaconPolicyLogic(IComplianceDatabaseLayer databaseLayer)
        {
            m_DatabaseLayer = databaseLayer;
        }

        public TargetCollection GetAllTargets()
        {
            var targets = new TargetCollection();
            targets.AddRange(m_DatabaseLayer.GetXpoSession().Query<BeaconTarget>().OrderBy(t => t.BeaconTargetID).Select(t => new Target
            {
                TargetID = t.BeaconTargetID,
                Name = t.TargetName,
                DeviceNamePattern = t.DeviceNamePattern,
                IPAddressPattern = t.IPAddressPattern
            }));
            return targets;
        }

        public void IncrementRevision()
        {
            BeaconPolicy policy = m_DatabaseLayer.BeaconPolicy.GetAll().OrderByDescending(p => p.BeaconPolicyID).First();
            policy.RevisionNumber++;
            m_DatabaseLayer.BeaconPolicy.Save(policy);
        }
    }
}
