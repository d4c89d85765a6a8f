using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Database.API.Cognos;
using GalveTix.Compliance.Logic.Core.API;

namespace GalveTix.Compliance.Logic.Core.Impl
{
    /// <summary>
    /// The licence of the business reporting portal's roles, from the product activation and the roles' rights.
    /// </summary>
    public class BusinessReportingAuthenticationCoreLogic : IBusinessReportingAuthorization
    {
        private readonly IComplianceDatabaseLayer m_DatabaseLayer;

        public BusinessReportingAuthenticationCoreLogic(IComplianceDatabaseLayer databaseLayer)
        {
            m_DatabaseLayer = databaseLayer;
        }

        /// <summary>
        /// The limit of each role, as the product activation grants it.
        /// </summary>
        public IDictionary<CognosRoleType, ICognosRole> GetCognosLicenseLimits()
        {
            return ProductActivation.Instance.CognosRoleActivation;
        }

        /// <summary>
        /// For each role, the number of enabled operators whose roles grant any of its resources.
        /// </summary>
        public IDictionary<CognosRoleType, int> GetCognosLicenseUsage()
        {
            return GetCognosLicenseLimits().ToDictionary(role => role.Key, role => CountOperatorsWithResources(role.Value.Resources));
        }

        private int CountOperatorsWithResources(IList<string> resources)
        {
            if (resources.Count == 0)
            {
                return 0;
            }
            var core = new CoreImpl(m_DatabaseLayer);
            var session = m_DatabaseLayer.Session;
            var roleIDs = new HashSet<int>(session.Query<GroupEx>().Where(g => g.GroupTypeID == (int)EGroupType.Role).Select(g => g.GroupID).ToList()
                .Where(id => core.RightsGetAllByGroup(id).Any(r => !r.IsDenied && resources.Contains(r.ResourceName))));
            var operatorIDs = new HashSet<int>(session.Query<MemberEx>().Where(m => m.TargetTypeID == 16 && roleIDs.Contains(m.GroupID)).Select(m => m.TargetID));
            return session.Query<ComplianceOperator>().Count(o => o.IsEnabled && operatorIDs.Contains(o.ComplianceOperatorID));
        }
    }
}
