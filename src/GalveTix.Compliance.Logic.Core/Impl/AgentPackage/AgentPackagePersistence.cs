using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Logic.Core.Impl.AgentPackage
{
    /// <summary>
    /// Which inventory agent packages the agents' policy upgrades to.
    /// </summary>
    public class AgentPackagePersistence
    {
        private readonly IComplianceDatabaseLayer m_DatabaseLayer;

        public AgentPackagePersistence(IComplianceDatabaseLayer databaseLayer)
        {
            m_DatabaseLayer = databaseLayer;
        }

        /// <summary>
        /// Makes the agent packages the ones the policy upgrades to; with <paramref name="exclusive"/>, no other package stays so.
        /// </summary>
        public void EnableAgentUpgrade(List<int> availablePackageIDs, bool exclusive)
        {
            XpoSession session = m_DatabaseLayer.GetXpoSession();
            foreach (var package in session.Query<GalveTix.Compliance.Database.API.AvailablePackage>().Where(p => p.AvailablePackageTypeID == (int)AvailablePackageType.Agent).ToList())
            {
                if (availablePackageIDs.Contains(package.AvailablePackageID))
                {
                    package.UseInAgentPolicy = true;
                }
                else if (exclusive)
                {
                    package.UseInAgentPolicy = false;
                }
                session.Save(package);
            }
        }

        /// <summary>
        /// Makes the agent packages of the version no longer the ones the policy upgrades to.
        /// </summary>
        public void DisableAgentUpgrade(string version)
        {
            XpoSession session = m_DatabaseLayer.GetXpoSession();
            foreach (var package in session.Query<GalveTix.Compliance.Database.API.AvailablePackage>().Where(p => p.AvailablePackageTypeID == (int)AvailablePackageType.Agent && p.Version == version).ToList())
            {
                package.UseInAgentPolicy = false;
                session.Save(package);
            }
        }
    }
}
