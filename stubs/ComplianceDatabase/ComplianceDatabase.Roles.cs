// Stand-in for the product's SQL Server compliance database (part of the database stand-in in
// stubs/ComplianceDatabase): the group trees and the roles, with the roles' views, table functions and
// stored procedures, computed from the groups (GroupEx), the memberships (MemberEx) and the rights (RoleRight).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;
using Welrotec.Web.Data.ViewModels.CognosLicense;

namespace GalveTix.Compliance.Database.Impl.API
{
    public static partial class ComplianceDatabase
    {
        /// <summary>
        /// The resource of the rights that give a role its enterprise scope.
        /// </summary>
        private const string c_EnterpriseResourceName = "CMEnterprise";

        /// <summary>
        /// Whether the group is the root of its tree: its key has one part, such as <c>5.</c>.
        /// </summary>
        internal static bool IsTreeRoot(GroupEx group)
        {
            return !String.IsNullOrEmpty(group.GroupExID) && group.GroupExID.TrimEnd('.').IndexOf('.') < 0;
        }

        private static void RegisterRoles()
        {
            XpoSession.RegisterView(session => RoleGroups(session).Select(g => new RoleI18N
            {
                GroupID = g.GroupID,
                Name = g.GroupCN,
                Description = g.Comments,
                IsBuiltIn = g.IsStockLocation
            }));
            XpoSession.RegisterView(session => RoleGroups(session).Select(g => new RolesListModel { RoleID = g.GroupID, Name = g.GroupCN }));

            // dbo.RolesWithOperatorCount(@IncludeInactiveAccounts): the roles, each with the number of its operators
            // (the enabled ones only where inactive accounts are not included).
            XpoSession.RegisterTableFunction("dbo.RolesWithOperatorCount", (session, args) =>
            {
                bool includeInactive = Convert.ToInt32(args[0]) != 0;
                var operatorIDs = new HashSet<int>(session.Query<ComplianceOperator>().Where(o => includeInactive || o.IsEnabled).Select(o => o.ComplianceOperatorID));
                ILookup<int, int> members = session.Query<MemberEx>().Where(m => m.TargetTypeID == OperatorTargetTypeID && operatorIDs.Contains(m.TargetID))
                    .ToLookup(m => m.GroupID, m => m.TargetID);
                return RoleGroups(session).Select(g => new RolesModel
                {
                    RoleID = g.GroupID,
                    Name = g.GroupCN,
                    Description = g.Comments,
                    IsBuiltIn = g.IsStockLocation,
                    OperatorCount = members[g.GroupID].Distinct().Count()
                }).ToList();
            });

            XpoSession.RegisterProcedure("dbo.RightsGetAllByGroup", (session, args) =>
            {
                int groupID = Convert.ToInt32(args[0]);
                return RightRows(session, r => r.GroupID == groupID);
            });
            XpoSession.RegisterProcedure("dbo.RightsSaveAllByGroup", (session, args) =>
            {
                RightsSaveAllByGroup(session, Convert.ToInt32(args[0]), (IEnumerable<RightInfo>)args[1]);
                return null;
            });
            XpoSession.RegisterProcedure("dbo.GroupGetAllRolesInEnterpriseScopeFilterByGroupID", (session, args) =>
                GroupGetAllRolesInEnterpriseScopeFilterByGroupID(session, Convert.ToInt32(args[0])).Select(g => (IDictionary<string, object>)new Dictionary<string, object>
                {
                    { "GroupID", g.GroupID },
                    { "GroupCN", g.GroupCN }
                }).ToList());
            XpoSession.RegisterProcedure("dbo.GroupDelete", (session, args) =>
            {
                GroupDelete(session, Convert.ToInt32(args[0]));
                return null;
            });
        }

        /// <summary>
        /// The roles: the groups of the roles' tree below its root, by name.
        /// </summary>
        private static IEnumerable<GroupEx> RoleGroups(XpoSession session)
        {
            return session.Query<GroupEx>().Where(g => g.GroupTypeID == (int)EGroupType.Role).ToList()
                .Where(g => !IsTreeRoot(g))
                .OrderBy(g => g.GroupCN, StringComparer.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// The rights that the filter takes, as the dbo.Rights... procedures give them: in the order they were stored.
        /// </summary>
        private static List<IDictionary<string, object>> RightRows(XpoSession session, Expression<Func<RoleRight, bool>> which)
        {
            return session.Query<RoleRight>().Where(which).OrderBy(r => r.RoleRightID).ToList()
                .Select(r => (IDictionary<string, object>)new Dictionary<string, object>
                {
                    { "RoleID", r.GroupID },
                    { "RoleIDSpecified", true },
                    { "ResourceName", r.ResourceName },
                    { "Action", r.Action },
                    { "IsDenied", r.IsDenied },
                    { "ScopeGroupID", r.ScopeGroupID ?? 0 },
                    { "ScopeGroupIDSpecified", r.ScopeGroupID.HasValue }
                }).ToList();
        }

        /// <summary>
        /// dbo.RightsSaveAllByGroup: the role's rights become the given ones; its enterprise scope becomes the groups
        /// that its scoped enterprise rights name.
        /// </summary>
        private static void RightsSaveAllByGroup(XpoSession session, int groupID, IEnumerable<RightInfo> rights)
        {
            session.EnsureObjectByKey<GroupEx>(groupID);
            foreach (RoleRight old in session.Query<RoleRight>().Where(r => r.GroupID == groupID).ToList())
            {
                session.Delete(old);
            }
            foreach (RoleEnterpriseScope scope in session.Query<RoleEnterpriseScope>().Where(s => s.RoleGroupID == groupID).ToList())
            {
                session.Delete(scope);
            }
            foreach (RightInfo right in rights ?? Enumerable.Empty<RightInfo>())
            {
                int? scopeGroupID = right.ScopeGroupIDSpecified ? right.ScopeGroupID : (int?)null;
                session.Save(new RoleRight { GroupID = groupID, ResourceName = right.ResourceName, Action = right.Action, IsDenied = right.IsDenied, ScopeGroupID = scopeGroupID });
                if (right.ResourceName == c_EnterpriseResourceName && scopeGroupID.HasValue)
                {
                    session.Save(new RoleEnterpriseScope { RoleGroupID = groupID, GroupID = scopeGroupID.Value });
                }
            }
        }

        /// <summary>
        /// dbo.GroupDelete: the group goes, with its memberships, its rights and the enterprise scope of a role.
        /// </summary>
        private static void GroupDelete(XpoSession session, int groupID)
        {
            GroupEx group = session.EnsureObjectByKey<GroupEx>(groupID);
            foreach (MemberEx member in session.Query<MemberEx>().Where(m => m.GroupID == groupID).ToList())
            {
                session.Delete(member);
            }
            foreach (RoleRight right in session.Query<RoleRight>().Where(r => r.GroupID == groupID).ToList())
            {
                session.Delete(right);
            }
            foreach (RoleEnterpriseScope scope in session.Query<RoleEnterpriseScope>().Where(s => s.RoleGroupID == groupID || s.GroupID == groupID).ToList())
            {
                session.Delete(scope);
            }
            session.Delete(group);
        }
    }
}
