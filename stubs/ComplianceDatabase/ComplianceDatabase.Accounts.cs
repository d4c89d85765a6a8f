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
    }
}
