// Stand-in for the product's SQL Server compliance database (part of the database stand-in in
// stubs/ComplianceDatabase): the views, SQL functions and stored procedures of operators (accounts).
using System;
using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;
using Welrotec.Web.Data.ViewModels;

namespace GalveTix.Compliance.Database.Impl.API
{
    public static partial class ComplianceDatabase
    {
        /// <summary>
        /// The target type of memberships (MemberEx.TargetTypeID) whose members are compliance operators.
        /// </summary>
        internal const int OperatorTargetTypeID = 16;

        private static void RegisterAccounts()
        {
            XpoSession.RegisterView(session => AccountRows(session));
            XpoSession.RegisterView(session => DashboardAccessRows(session));

            XpoSession.RegisterSqlFunction("dbo.ComplianceOperatorLoginTenantExistenceCheck", (session, args) =>
            {
                string login = (string)args[0];
                int accountID = Convert.ToInt32(args[1]);
                short tenantID = Convert.ToInt16(args[2]);
                var inTenant = new HashSet<int>(session.Query<ComplianceOperatorTenant>().Where(t => t.TenantId == tenantID).Select(t => t.ComplianceOperatorID));
                return session.Query<ComplianceOperator>().Any(o => o.OperatorLogin == login && o.ComplianceOperatorID != accountID && inTenant.Contains(o.ComplianceOperatorID));
            });

            XpoSession.RegisterTableFunction("dbo.GetRightsForMultipleRoles", (session, args) => RightsForRoles(session, Convert.ToString(args[0])));

            // dbo.SetOperatorTaskTypeSettingDefaults: gives the operator a task type setting for each activity type
            // that it has none for, following the activity type where the type is monitored.
            XpoSession.RegisterProcedure("dbo.SetOperatorTaskTypeSettingDefaults", (session, args) =>
            {
                int operatorID = Convert.ToInt32(args[0]);
                var set = new HashSet<int>(session.Query<OperatorTaskTypeSetting>().Where(s => s.ComplianceOperatorID == operatorID).Select(s => s.ActivityTypeID));
                foreach (ActivityType type in session.Query<ActivityType>().Where(t => !set.Contains(t.ActivityTypeID)).ToList())
                {
                    session.Save(new OperatorTaskTypeSetting { ComplianceOperatorID = operatorID, ActivityTypeID = type.ActivityTypeID, Enabled = type.IsMonitored });
                }
                return null;
            });
        }

        /// <summary>
        /// The operators, each with its roles as "[1],[5]" (null where it has none).
        /// </summary>
        private static IEnumerable<AccountListModel> AccountRows(XpoSession session)
        {
            ILookup<int, int> roles = session.Query<MemberEx>().Where(m => m.TargetTypeID == OperatorTargetTypeID)
                .Join(session.Query<GroupEx>().Where(g => g.GroupTypeID == (int)EGroupType.Role), m => m.GroupID, g => g.GroupID, (m, g) => m)
                .ToLookup(m => m.TargetID, m => m.GroupID);
            return session.Query<ComplianceOperator>().ToList().Select(o => new AccountListModel
            {
                AccountID = o.ComplianceOperatorID,
                Login = o.OperatorLogin,
                Name = o.OperatorName,
                Enabled = o.IsEnabled,
                Status = o.IsEnabled ? "Enabled" : "Disabled",
                Email = o.Email,
                JobTitle = o.JobTitle,
                Interactive = o.Interactive,
                GlobalOperator = o.GlobalOperator,
                RoleIDs = roles[o.ComplianceOperatorID].Any() ? String.Join(",", roles[o.ComplianceOperatorID].OrderBy(id => id).Select(id => "[" + id + "]")) : null
            });
        }

        /// <summary>
        /// The view dbo.ComplianceOperatorDashboardAccess: an operator sees the whole enterprise where none
        /// of the operator's roles limits its enterprise scope.
        /// </summary>
        private static IEnumerable<ComplianceOperatorDashboardAccess> DashboardAccessRows(XpoSession session)
        {
            var scopedRoles = new HashSet<int>(session.Query<RoleEnterpriseScope>().Select(s => s.RoleGroupID));
            ILookup<int, int> rolesByOperator = session.Query<MemberEx>().Where(m => m.TargetTypeID == OperatorTargetTypeID).ToLookup(m => m.TargetID, m => m.GroupID);
            return session.Query<ComplianceOperator>().ToList().Select(o => new ComplianceOperatorDashboardAccess
            {
                ComplianceOperatorID = o.ComplianceOperatorID,
                HasFullAccess = !rolesByOperator[o.ComplianceOperatorID].Any(scopedRoles.Contains)
            });
        }

        /// <summary>
        /// dbo.GetRightsForMultipleRoles: the rights of the roles (IDs separated by commas), each feature
        /// (resource_action) with whether the role allows it, the role's name and the enterprise group it is scoped to.
        /// </summary>
        private static IEnumerable<AccessFeatureView> RightsForRoles(XpoSession session, string roleIDs)
        {
            var ids = new HashSet<int>((roleIDs ?? String.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(id => Convert.ToInt32(id.Trim())));
            Dictionary<int, GroupEx> groups = session.Query<GroupEx>().ToList().ToDictionary(g => g.GroupID);
            return session.Query<RoleRight>().Where(r => ids.Contains(r.GroupID)).OrderBy(r => r.RoleRightID).ToList().Select(r => new AccessFeatureView
            {
                Name = r.ResourceName + "_" + r.Action,
                GroupName = r.ResourceName,
                IsAllowed = !r.IsDenied,
                Role = groups.ContainsKey(r.GroupID) ? groups[r.GroupID].GroupCN : null,
                EnterpriseScope = r.ScopeGroupID.HasValue && groups.ContainsKey(r.ScopeGroupID.Value) ? groups[r.ScopeGroupID.Value].GroupCN : null
            });
        }
    }
}
