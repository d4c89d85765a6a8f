/*
 * Reads and writes operators together with their role memberships. These are MemberEx rows of
 * target type 16 whose target is the operator's ID and whose group is a role. GetPropertyAdapter
 * joins those memberships with the role groups. Save stores the operator and then adds or deletes
 * memberships as each role in the adapter asks.
 */
using System;
using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.API;

namespace GalveTix.Compliance.Logic.Core.Impl
{
    /// <summary>
    /// Loads and saves operators with their roles.
    /// </summary>
    public class OperatorPersistence
    {
        /// <summary>
        /// The target type of memberships whose members are compliance operators.
        /// </summary>
        private const int c_OperatorTargetTypeID = 16;

        private readonly IComplianceDatabaseLayer m_DatabaseLayer;

        public OperatorPersistence(IComplianceDatabaseLayer databaseLayer)
        {
            m_DatabaseLayer = databaseLayer;
        }

        /// <summary>
        /// The operator with its roles, or a new operator where the ID is 0.
        /// </summary>
        public OperatorPropertyAdapter GetPropertyAdapter(int complianceOperatorID)
        {
            var roles = new GroupExtendedCollection();
            // ID 0 gives a new operator with no roles, without reading the database.
            if (complianceOperatorID == 0)
            {
                return new OperatorPropertyAdapter(new ComplianceOperator(), roles);
            }
            ComplianceOperator complianceOperator = m_DatabaseLayer.ComplianceOperator.GetByID(complianceOperatorID);
            if (complianceOperator == null)
            {
                // An unknown ID throws rather than giving an empty operator.
                throw new ArgumentException("No operator has the ID " + complianceOperatorID, "complianceOperatorID");
            }
            var roleIDs = m_DatabaseLayer.Session.Query<MemberEx>()
                .Where(m => m.TargetTypeID == c_OperatorTargetTypeID && m.TargetID == complianceOperatorID)
                .Select(m => m.GroupID)
                .ToList();
            // Memberships in groups that are not roles are left out.
            roles.AddRange(m_DatabaseLayer.Session.Query<GroupEx>()
                .Where(g => g.GroupTypeID == (int)EGroupType.Role && roleIDs.Contains(g.GroupID))
                .Select(g => new GroupExtended { GroupID = g.GroupID, GroupType = EGroupType.Role, Path = g.Path }));
            return new OperatorPropertyAdapter(complianceOperator, roles);
        }

        /// <summary>
        /// Stores the operator and the changes to its roles; the operator's ID.
        /// </summary>
        public int Save(ref OperatorPropertyAdapter adapter, int complianceOperatorID)
        {
            ComplianceOperator complianceOperator = adapter.ComplianceOperator;
            // The login check runs only when the adapter asks for it, and skips the operator's own
            // row so that saving it unchanged does not clash.
            if (adapter.EnsureOperatorUniqueness && m_DatabaseLayer.Session.Query<ComplianceOperator>()
                .Any(o => o.OperatorLogin == complianceOperator.OperatorLogin && o.ComplianceOperatorID != complianceOperator.ComplianceOperatorID))
            {
                throw new InvalidOperationException("Another operator has the login " + complianceOperator.OperatorLogin);
            }
            // The operator is saved before its memberships, which are keyed by its ID.
            m_DatabaseLayer.ComplianceOperator.Save(complianceOperator);
            // Null roles change no memberships.
            foreach (GroupExtended role in adapter.Roles ?? new GroupExtendedCollection())
            {
                MemberEx member = m_DatabaseLayer.MemberEx.GetByGroupIDTargetTypeIDTargetID(role.GroupID, c_OperatorTargetTypeID, complianceOperator.ComplianceOperatorID);
                // Each role is applied against what is stored: removing a role that has no
                // membership, or adding one that already has it, does nothing.
                if (role.Remove && member != null)
                {
                    m_DatabaseLayer.Session.Delete(member);
                }
                else if (!role.Remove && member == null)
                {
                    m_DatabaseLayer.MemberEx.Save(new MemberEx(role.GroupID, c_OperatorTargetTypeID, complianceOperator.ComplianceOperatorID));
                }
            }
            return complianceOperator.ComplianceOperatorID;
        }
    }
}
