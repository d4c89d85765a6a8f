// Stand-in for the product's SQL Server compliance database (part of the database stand-in in
// stubs/ComplianceDatabase): the stored procedures of the inventory beacons, their groups and the agent
// packages, each computing its answer from the stored rows.
using System;
using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.Impl.API
{
    public partial class ComplianceProcedures
    {
        /// <summary>
        /// dbo.GetAlertsByBeaconIDs: the alerts about the beacons.
        /// </summary>
        public AlertInfoCollection GetAlertsByBeaconIDs(int[] beaconIDs)
        {
            return AlertsAbout(m_Layer.GetXpoSession(), a => a.BeaconIDNullable, beaconIDs);
        }

        /// <summary>
        /// dbo.GetActiveAvailablePackage: the latest agent package that the agents' policy uses.
        /// </summary>
        public AvailablePackage GetActiveAvailablePackage()
        {
            return m_Layer.GetXpoSession().Query<AvailablePackage>()
                .Where(p => p.AvailablePackageTypeID == (int)AvailablePackageType.Agent && p.UseInAgentPolicy)
                .ToList()
                .OrderByDescending(p => ParseVersion(p.Version))
                .FirstOrDefault();
        }

        /// <summary>
        /// dbo.BeaconGroupBeaconsUpdateForAll: takes the beacons out of their groups and, where a group is given, puts them in it.
        /// </summary>
        public void BeaconGroupBeaconsUpdateForAll(int[] beaconIDs, int? beaconGroupID)
        {
            XpoSession session = m_Layer.GetXpoSession();
            foreach (BeaconGroupBeaconMapping mapping in session.Query<BeaconGroupBeaconMapping>().Where(m => beaconIDs.Contains(m.BeaconID)).ToList())
            {
                session.Delete(mapping);
            }
            if (beaconGroupID.HasValue)
            {
                foreach (int beaconID in beaconIDs.Distinct())
                {
                    session.Save(new BeaconGroupBeaconMapping { BeaconGroupID = beaconGroupID.Value, BeaconID = beaconID });
                }
            }
        }

        /// <summary>
        /// dbo.BeaconGroupTargetsUpdateForAll: takes the targets from their groups and, where a group is given, gives them to it.
        /// </summary>
        public void BeaconGroupTargetsUpdateForAll(int[] beaconTargetIDs, int? beaconGroupID)
        {
            XpoSession session = m_Layer.GetXpoSession();
            foreach (BeaconGroupBeaconTargetMapping mapping in session.Query<BeaconGroupBeaconTargetMapping>().Where(m => beaconTargetIDs.Contains(m.BeaconTargetID)).ToList())
            {
                session.Delete(mapping);
            }
            if (beaconGroupID.HasValue)
            {
                foreach (int targetID in beaconTargetIDs.Distinct())
                {
                    session.Save(new BeaconGroupBeaconTargetMapping { BeaconGroupID = beaconGroupID.Value, BeaconTargetID = targetID });
                }
            }
        }

        private static Version ParseVersion(string version)
        {
            Version parsed;
            return Version.TryParse(version, out parsed) ? parsed : new Version();
        }
    }
}
