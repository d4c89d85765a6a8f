// Stand-in for the product's SQL Server compliance database (part of the database stand-in in
// stubs/ComplianceDatabase): the views, table functions and stored procedures of users, their resources and
// responsibilities (the computers assigned to them, the assets of those computers, the licences they manage and
// the licences allocated to them, the contracts they are responsible for), their handover to another user, and the tenants.
using System;
using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels.Tenants;
using Welrotec.Web.Data.ViewModels.Users;

namespace GalveTix.Compliance.Database.Impl.API
{
    public static partial class ComplianceDatabase
    {
        private const string c_ComputerKey = "C";
        private const string c_ManagedLicenseKey = "L";
        private const string c_AllocationKey = "A";
        private const string c_ContractKey = "K";

        private static void RegisterUsers()
        {
            XpoSession.RegisterView(session => UserSearchRows(session));
            XpoSession.RegisterView(session => UsersRows(session));
            XpoSession.RegisterView(session => session.Query<ComplianceUser>().ToList().Select(u => new UserInfo(u.ComplianceUserID) { UserName = u.UserName, Domain = u.Domain }));
            XpoSession.RegisterView(session => session.Query<ComplianceDomain>().ToList().Select(d => new DomainSearchModel
            {
                ComplianceDomainID = d.ComplianceDomainID,
                FlatName = d.FlatName,
                QualifiedName = d.QualifiedName
            }));
            XpoSession.RegisterView(session => HistoryRows<UserHistoryListModel>(session, h => h.ObjectType == "ComplianceUser", (row, h) => row.ComplianceUserID = h.ObjectID));
            XpoSession.RegisterView(session => session.Query<ComplianceComputer>().Where(c => c.AssignedUserIDNullable.HasValue).ToList().Select(c => new UserComputersModel
            {
                ComplianceComputerID = c.ComplianceComputerID,
                ComplianceUserID = c.AssignedUserIDNullable,
                ComputerName = c.ComputerName,
                DomainName = c.DomainName,
                OperatingSystem = c.OperatingSystem
            }));
            // The assets of the computers assigned to users.
            XpoSession.RegisterView(session => session.Query<ComplianceComputer>().Where(c => c.AssignedUserIDNullable.HasValue && c.AssetID != 0).ToList()
                .Join(session.Query<Asset>().ToList(), c => c.AssetID, a => a.AssetID, (c, a) => new UserAssetsModel
                {
                    AssetID = a.AssetID,
                    ComplianceUserID = c.AssignedUserIDNullable,
                    ShortDescription = a.ShortDescription
                }));
            XpoSession.RegisterView(session => session.Query<SoftwareLicense>().Where(l => l.ManagerID != 0).ToList().Select(l => new UserResponsiblityLicensesModel
            {
                SoftwareLicenseID = l.SoftwareLicenseID,
                ComplianceUserID = l.ManagerID,
                LicenseName = l.Name
            }));
            // The contracts that users are responsible for.
            XpoSession.RegisterView(session => session.Query<ComplianceResponsibility>().ToList()
                .Join(session.Query<Contract>().ToList(), r => r.ContractID, c => c.ContractID, (r, c) => new UserContractsModel
                {
                    ContractID = c.ContractID,
                    ComplianceUserID = r.ComplianceUserID,
                    ContractNo = c.ContractNo,
                    ContractName = c.ContractName
                }));
            XpoSession.RegisterTableFunction("dbo.Grid_LicenseListModelByUserID", (session, args) =>
                UserLicenses(session, args[0] == null ? (int?)null : Convert.ToInt32(args[0]), (ListChanges<string, UserLicensesConsumptionModel>)args[1]));
            XpoSession.RegisterTableFunction("dbo.TreeGrid_UserHandover", (session, args) => UserHandoverTree(session, Convert.ToInt32(args[1])));
            XpoSession.RegisterProcedure("dbo.HandoverResourceAndResponsibilities", (session, args) =>
            {
                HandoverResourceAndResponsibilities(session, Convert.ToInt32(args[0]), Convert.ToString(args[1]), args[2] == null ? (int?)null : Convert.ToInt32(args[2]));
                return null;
            });
            XpoSession.RegisterProcedure("dbo.UpdateLicenseAllocationBySoftwareLicenseIDUserID", (session, args) =>
            {
                UpdateLicenseAllocation(session, Convert.ToInt32(args[0]), Convert.ToInt32(args[1]), null, Convert.ToInt32(args[2]), Convert.ToInt32(args[5]));
                return null;
            });
            XpoSession.RegisterProcedure("dbo.UpdateLicenseAllocationBySoftwareLicenseIDComputerID", (session, args) =>
            {
                UpdateLicenseAllocation(session, Convert.ToInt32(args[0]), Convert.ToInt32(args[1]), Convert.ToInt32(args[2]), null, Convert.ToInt32(args[6]));
                return null;
            });

            // dbo.TenantGetForSingleReadOnlyOperator: the tenant of the signed-in operator where it is an operator of that
            // one tenant only and not a global operator.
            XpoSession.RegisterProcedure("dbo.TenantGetForSingleReadOnlyOperator", (session, args) =>
            {
                int? operatorID = CurrentOperatorID(session);
                ComplianceOperator oper = operatorID.HasValue ? session.GetObjectByKey<ComplianceOperator>(operatorID.Value) : null;
                var tenantIDs = session.Query<ComplianceOperatorTenant>().Where(t => t.ComplianceOperatorID == operatorID).Select(t => (int)t.TenantId).Distinct().ToList();
                return session.Query<Tenant>().Where(t => oper != null && !oper.GlobalOperator && tenantIDs.Count == 1 && tenantIDs.Contains(t.TenantID)).ToList()
                    .Select(t => (IDictionary<string, object>)new Dictionary<string, object> { { "TenantUID", t.TenantUID } }).ToList();
            });

            // The tenants of the drop-down: their UID where the signed-in operator may work on them, none where not.
            XpoSession.RegisterView(session =>
            {
                int? operatorID = CurrentOperatorID(session);
                var allowed = new HashSet<int>(session.Query<ComplianceOperatorTenant>().Where(t => t.ComplianceOperatorID == operatorID).Select(t => (int)t.TenantId));
                return session.Query<Tenant>().OrderBy(t => t.TenantName).ToList().Select(t => new TenantSelectionListModel
                {
                    TenantUID = allowed.Contains(t.TenantID) ? t.TenantUID : null,
                    TenantName = t.TenantName
                });
            });
        }

        /// <summary>
        /// The users, with the flat name of their domain; a user without a name is not included in searches.
        /// </summary>
        private static IEnumerable<UserSearchModel> UserSearchRows(XpoSession session)
        {
            Dictionary<int, ComplianceDomain> domains = session.Query<ComplianceDomain>().ToList().ToDictionary(d => d.ComplianceDomainID);
            return session.Query<ComplianceUser>().ToList().Select(u => new UserSearchModel
            {
                ComplianceUserID = u.ComplianceUserID,
                UserName = u.UserName,
                FirstName = u.FirstName,
                LastName = u.LastName,
                Email = u.Email,
                SAMAccountName = u.SAMAccountName,
                DomainFlatName = u.ComplianceDomainIDNullable.HasValue && domains.ContainsKey(u.ComplianceDomainIDNullable.Value) ? domains[u.ComplianceDomainIDNullable.Value].FlatName : u.Domain,
                UserStatus = u.ComplianceUserStatusID,
                IsIncluded = !String.IsNullOrEmpty(u.UserName)
            });
        }

        /// <summary>
        /// The users of the users list, with the paths of their enterprise groups.
        /// </summary>
        private static IEnumerable<UsersModel> UsersRows(XpoSession session)
        {
            Dictionary<string, string> paths = session.Query<GroupEx>().Where(g => g.GroupExID != null).ToList().GroupBy(g => g.GroupExID).ToDictionary(g => g.Key, g => g.First().Path);
            Func<string, string> path = id => id != null && paths.ContainsKey(id) ? paths[id] : null;
            return session.Query<ComplianceUser>().ToList().Select(u => new UsersModel
            {
                ComplianceUserID = u.ComplianceUserID,
                UserName = u.UserName,
                FirstName = u.FirstName,
                LastName = u.LastName,
                Email = u.Email,
                SAMAccountName = u.SAMAccountName,
                Domain = u.Domain,
                JobTitle = u.JobTitle,
                ComplianceUserStatusID = u.ComplianceUserStatusID,
                Location = path(u.LocationIDNullable),
                CorporateUnit = path(u.BusinessUnitIDNullable),
                CostCenter = path(u.CostCenterIDNullable)
            });
        }

        /// <summary>
        /// dbo.Grid_LicenseListModelByUserID: the licences allocated to the user, with the edit's unsaved changes
        /// (the added rows among them, the updated ones with their new status, the removed ones gone).
        /// </summary>
        private static IEnumerable<UserRelatedLicensesModel> UserLicenses(XpoSession session, int? userID, ListChanges<string, UserLicensesConsumptionModel> changes)
        {
            Dictionary<int, string> names = session.Query<SoftwareLicense>().ToList().ToDictionary(l => l.SoftwareLicenseID, l => l.Name);
            changes = changes ?? new ListChanges<string, UserLicensesConsumptionModel>();
            var removed = new HashSet<string>(changes.Removed.Select(r => r.ID));
            Dictionary<string, UserLicensesConsumptionModel> updated = changes.Updated.Where(u => u.ID != null).GroupBy(u => u.ID).ToDictionary(g => g.Key, g => g.Last());
            var rows = session.Query<SoftwareLicenseAllocation>().Where(a => userID.HasValue && a.ComplianceUserIDNullable == userID).ToList().Select(a => new UserRelatedLicensesModel
            {
                ID = c_AllocationKey + a.SoftwareLicenseAllocationID,
                SoftwareLicenseID = a.SoftwareLicenseID,
                ComplianceUserID = a.ComplianceUserIDNullable,
                SoftwareLicenseAllocationID = a.SoftwareLicenseAllocationID,
                SoftwareLicenseAllocationStatus = a.SoftwareLicenseAllocationStatusID
            }).Where(r => !removed.Contains(r.ID)).ToList();
            foreach (UserRelatedLicensesModel row in rows.Where(r => updated.ContainsKey(r.ID)))
            {
                row.SoftwareLicenseAllocationStatus = updated[row.ID].SoftwareLicenseAllocationStatus;
            }
            rows.AddRange(changes.Added.Select(a => new UserRelatedLicensesModel
            {
                ID = a.ID,
                SoftwareLicenseID = a.SoftwareLicenseID,
                ComplianceUserID = a.ComplianceUserID ?? userID,
                SoftwareLicenseAllocationStatus = a.SoftwareLicenseAllocationStatus
            }));
            foreach (UserRelatedLicensesModel row in rows)
            {
                row.LicenseName = names.ContainsKey(row.SoftwareLicenseID) ? names[row.SoftwareLicenseID] : null;
            }
            return rows;
        }

        /// <summary>
        /// dbo.TreeGrid_UserHandover: the user's resources and responsibilities that a handover can move, under
        /// their kind: the computers assigned to the user, the licences it manages, the licences allocated to it and the
        /// contracts it is responsible for.
        /// The stand-in keeps no state of the grid's opened nodes, so the tree holds every row.
        /// </summary>
        private static IEnumerable<UserHandoverTreeListModel> UserHandoverTree(XpoSession session, int userID)
        {
            var computers = session.Query<ComplianceComputer>().Where(c => c.AssignedUserIDNullable == userID).OrderBy(c => c.ComputerName).ToList()
                .Select(c => new UserHandoverTreeListModel { ID = c_ComputerKey + "_" + c.ComplianceComputerID, ParentID = c_ComputerKey, Name = c.ComputerName, Type = "Computer" }).ToList();
            Dictionary<int, string> names = session.Query<SoftwareLicense>().ToList().ToDictionary(l => l.SoftwareLicenseID, l => l.Name);
            var managed = session.Query<SoftwareLicense>().Where(l => l.ManagerID == userID).OrderBy(l => l.Name).ToList()
                .Select(l => new UserHandoverTreeListModel { ID = c_ManagedLicenseKey + "_" + l.SoftwareLicenseID, ParentID = c_ManagedLicenseKey, Name = l.Name, Type = "License" }).ToList();
            var allocations = session.Query<SoftwareLicenseAllocation>().Where(a => a.ComplianceUserIDNullable == userID).OrderBy(a => a.SoftwareLicenseAllocationID).ToList()
                .Select(a => new UserHandoverTreeListModel
                {
                    ID = c_AllocationKey + "_" + a.SoftwareLicenseAllocationID,
                    ParentID = c_AllocationKey,
                    Name = names.ContainsKey(a.SoftwareLicenseID) ? names[a.SoftwareLicenseID] : null,
                    Type = "LicenseAllocation"
                }).ToList();
            Dictionary<int, Contract> contracts = session.Query<Contract>().ToList().ToDictionary(c => c.ContractID);
            var responsibilities = session.Query<ComplianceResponsibility>().Where(r => r.ComplianceUserID == userID).Select(r => r.ContractID).Distinct().ToList()
                .Where(contracts.ContainsKey).Select(id => contracts[id]).OrderBy(c => c.ContractNo)
                .Select(c => new UserHandoverTreeListModel { ID = c_ContractKey + "_" + c.ContractID, ParentID = c_ContractKey, Name = c.ContractNo, Type = "Contract" }).ToList();
            var rows = new List<UserHandoverTreeListModel>();
            foreach (var kind in new[]
            {
                new { Key = c_ComputerKey, Name = "Computers", Children = computers },
                new { Key = c_ManagedLicenseKey, Name = "Licenses", Children = managed },
                new { Key = c_AllocationKey, Name = "License allocations", Children = allocations },
                new { Key = c_ContractKey, Name = "Contracts", Children = responsibilities }
            }.Where(k => k.Children.Any()))
            {
                rows.Add(new UserHandoverTreeListModel { ID = kind.Key, Name = kind.Name, HasChildren = true, Type = kind.Name });
                rows.AddRange(kind.Children);
            }
            return rows;
        }

        /// <summary>
        /// dbo.HandoverResourceAndResponsibilities: the user's resources and responsibilities with the keys (separated
        /// by spaces, a kind's key standing for all of that kind) go to the other user, or are released where there is
        /// none: a released computer has no assigned user, a released licence no manager, a released allocation or
        /// responsibility for a contract goes.
        /// </summary>
        private static void HandoverResourceAndResponsibilities(XpoSession session, int fromUserID, string keys, int? toUserID)
        {
            var selected = new HashSet<string>((keys ?? String.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
            Func<string, int, bool> chosen = (kind, id) => selected.Contains(kind) || selected.Contains(kind + "_" + id);
            foreach (ComplianceComputer computer in session.Query<ComplianceComputer>().Where(c => c.AssignedUserIDNullable == fromUserID).ToList().Where(c => chosen(c_ComputerKey, c.ComplianceComputerID)))
            {
                computer.AssignedUserIDNullable = toUserID;
                session.Save(computer);
            }
            foreach (SoftwareLicense license in session.Query<SoftwareLicense>().Where(l => l.ManagerID == fromUserID).ToList().Where(l => chosen(c_ManagedLicenseKey, l.SoftwareLicenseID)))
            {
                license.ManagerID = toUserID ?? 0;
                session.Save(license);
            }
            foreach (SoftwareLicenseAllocation allocation in session.Query<SoftwareLicenseAllocation>().Where(a => a.ComplianceUserIDNullable == fromUserID).ToList().Where(a => chosen(c_AllocationKey, a.SoftwareLicenseAllocationID)))
            {
                if (toUserID.HasValue)
                {
                    allocation.ComplianceUserIDNullable = toUserID;
                    session.Save(allocation);
                }
                else
                {
                    session.Delete(allocation);
                }
            }
            foreach (ComplianceResponsibility responsibility in session.Query<ComplianceResponsibility>().Where(r => r.ComplianceUserID == fromUserID).ToList().Where(r => chosen(c_ContractKey, r.ContractID)))
            {
                if (toUserID.HasValue)
                {
                    responsibility.ComplianceUserID = toUserID.Value;
                    session.Save(responsibility);
                }
                else
                {
                    session.Delete(responsibility);
                }
            }
        }

        /// <summary>
        /// dbo.UpdateLicenseAllocationBySoftwareLicenseIDUserID / ...ComputerID: allocates the licence to the user or
        /// computer with the status, as a new allocation where the ID is 0, else by changing the allocation.
        /// </summary>
        private static void UpdateLicenseAllocation(XpoSession session, int allocationID, int licenseID, int? computerID, int? userID, int statusID)
        {
            session.EnsureObjectByKey<SoftwareLicense>(licenseID);
            SoftwareLicenseAllocation allocation = allocationID == 0 ? null : session.GetObjectByKey<SoftwareLicenseAllocation>(allocationID);
            if (allocation == null)
            {
                allocation = session.Query<SoftwareLicenseAllocation>().FirstOrDefault(a => a.SoftwareLicenseID == licenseID && a.ComplianceComputerIDNullable == computerID && a.ComplianceUserIDNullable == userID)
                    ?? new SoftwareLicenseAllocation(licenseID, computerID, userID, null, null, null, null) { NumberAllocated = 1 };
            }
            allocation.SoftwareLicenseID = licenseID;
            allocation.ComplianceComputerIDNullable = computerID ?? allocation.ComplianceComputerIDNullable;
            allocation.ComplianceUserIDNullable = computerID.HasValue ? allocation.ComplianceUserIDNullable : userID;
            allocation.SoftwareLicenseAllocationStatusID = statusID;
            session.Save(allocation);
        }
    }
}
