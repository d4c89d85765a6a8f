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

        /// <summary>
        /// The setting (SettingNameID) of the language of a tenant or operator.
        /// </summary>
        private const int c_CultureSettingNameID = 37;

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

            XpoSession.RegisterProcedure("dbo.ComplianceOperatorAdd", (session, args) =>
            {
                session.Save(new ComplianceOperator
                {
                    OperatorLogin = (string)args[0],
                    OperatorName = (string)args[1],
                    IsEnabled = Convert.ToBoolean(args[2]),
                    Email = (string)args[3],
                    JobTitle = (string)args[4],
                    GlobalOperator = Convert.ToBoolean(args[12]),
                    Interactive = Convert.ToBoolean(args[13])
                });
                return null;
            });
            // dbo.OperatorTenantSettingSetCultureType_MT: the operator's language becomes the tenant's (its setting 37), or
            // the first installed language where the tenant has none.
            XpoSession.RegisterProcedure("dbo.OperatorTenantSettingSetCultureType_MT", (session, args) =>
            {
                int operatorID = Convert.ToInt32(args[0]);
                ComplianceTenantSetting tenantCulture = session.Query<ComplianceTenantSetting>().FirstOrDefault(s => s.SettingNameID == c_CultureSettingNameID);
                string culture = tenantCulture != null ? tenantCulture.SettingValue
                    : session.Query<ComplianceCultureType>().Where(c => c.Installed).Select(c => c.CultureType).FirstOrDefault();
                if (culture != null)
                {
                    OperatorTenantSetting setting = session.Query<OperatorTenantSetting>().FirstOrDefault(s => s.ComplianceOperatorID == operatorID && s.SettingNameID == c_CultureSettingNameID)
                        ?? new OperatorTenantSetting { ComplianceOperatorID = operatorID, SettingNameID = c_CultureSettingNameID };
                    setting.SettingValue = culture;
                    session.Save(setting);
                }
                return null;
            });
            // dbo.ComplianceOperatorTenantPermissionSet: gives the operator access to the tenant; the access row.
            XpoSession.RegisterProcedure("dbo.ComplianceOperatorTenantPermissionSet", (session, args) =>
            {
                int operatorID = Convert.ToInt32(args[0]);
                short tenantID = Convert.ToInt16(args[1]);
                session.EnsureObjectByKey<ComplianceOperator>(operatorID);
                ComplianceOperatorTenant access = session.Query<ComplianceOperatorTenant>().FirstOrDefault(t => t.ComplianceOperatorID == operatorID && t.TenantId == tenantID);
                if (access == null)
                {
                    access = new ComplianceOperatorTenant { ComplianceOperatorID = operatorID, TenantId = tenantID };
                    session.Save(access);
                }
                return new List<IDictionary<string, object>>
                {
                    new Dictionary<string, object>
                    {
                        { "ComplianceOperatorTenantID", access.ComplianceOperatorTenantID },
                        { "ComplianceOperatorID", access.ComplianceOperatorID },
                        { "TenantId", access.TenantId }
                    }
                };
            });
            // dbo.RightsGetAllForCurrentOperator: the rights of the roles of the signed-in operator, the denied ones with them
            // where asked for.
            XpoSession.RegisterProcedure("dbo.RightsGetAllForCurrentOperator", (session, args) =>
            {
                bool includeDenied = Convert.ToBoolean(args[0]);
                int? operatorID = CurrentOperatorID(session);
                var roles = new HashSet<int>(session.Query<MemberEx>().Where(m => m.TargetTypeID == OperatorTargetTypeID && m.TargetID == operatorID).Select(m => m.GroupID));
                return RightRows(session, r => roles.Contains(r.GroupID) && (includeDenied || !r.IsDenied));
            });
            // dbo.CreateOrUpdateAPIServiceAccountByComplianceOperatorID: the operator's web service account, made where it
            // has none, takes the description (and the token where one is given), with who changed it, when.
            XpoSession.RegisterProcedure("dbo.CreateOrUpdateAPIServiceAccountByComplianceOperatorID", (session, args) =>
            {
                int operatorID = Convert.ToInt32(args[0]);
                session.EnsureObjectByKey<ComplianceOperator>(operatorID);
                APIServiceAccount account = session.Query<APIServiceAccount>().FirstOrDefault(a => a.ComplianceOperatorID == operatorID)
                    ?? new APIServiceAccount { ComplianceOperatorID = operatorID };
                account.AccessToken = (string)args[1] ?? account.AccessToken;
                account.Description = (string)args[2];
                account.UpdatedUser = (string)args[3];
                account.UpdatedDate = Convert.ToDateTime(args[4]);
                session.Save(account);
                return null;
            });
            XpoSession.RegisterProcedure("dbo.RecordComplianceOperatorLogin", (session, args) =>
            {
                ComplianceOperator oper = OperatorByLogin(session, (string)args[0]);
                oper.LastLogin = Convert.ToDateTime(args[1]);
                session.Save(oper);
                return null;
            });
            XpoSession.RegisterProcedure("dbo.RecordComplianceOperatorLogout", (session, args) =>
            {
                ComplianceOperator oper = OperatorByLogin(session, (string)args[0]);
                oper.LastLogout = Convert.ToDateTime(args[1]);
                session.Save(oper);
                return null;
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
        /// The operators, each with its roles as "[1],[5]" (null where it has none) and the description and access count
        /// of its web service account.
        /// </summary>
        private static IEnumerable<AccountListModel> AccountRows(XpoSession session)
        {
            Dictionary<int, APIServiceAccount> serviceAccounts = session.Query<APIServiceAccount>().ToList().GroupBy(a => a.ComplianceOperatorID).ToDictionary(g => g.Key, g => g.First());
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
                Description = serviceAccounts.ContainsKey(o.ComplianceOperatorID) ? serviceAccounts[o.ComplianceOperatorID].Description : null,
                AccessCount = serviceAccounts.ContainsKey(o.ComplianceOperatorID) ? serviceAccounts[o.ComplianceOperatorID].AccessCount : 0,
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
        /// The operator of the login; the procedures that record its sign-in and sign-out fail where there is none.
        /// </summary>
        private static ComplianceOperator OperatorByLogin(XpoSession session, string login)
        {
            ComplianceOperator oper = session.Query<ComplianceOperator>().FirstOrDefault(o => o.OperatorLogin == login);
            if (oper == null)
            {
                throw new InvalidOperationException("There is no operator with the login " + login + ".");
            }
            return oper;
        }

        /// <summary>
        /// dbo.GetRightsForMultipleRoles: the rights of the roles (IDs separated by commas), each feature
        /// (resource_action) with whether the role allows it, the role's name and the enterprise group it is scoped to.
        /// </summary>
        private static IEnumerable<AccessFeatureView> RightsForRoles(XpoSession session, string roleIDs)
        {
            var ids = new HashSet<int>(IDsOf(roleIDs));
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
