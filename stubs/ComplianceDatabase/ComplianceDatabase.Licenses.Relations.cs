// Stand-in for the product's SQL Server compliance database (part of the database stand-in in
// stubs/ComplianceDatabase): the contracts and payment schedules linked to licences, the licences whose contracts
// expire, the enterprise groups that licences assign entitlements to, the licences recommended for allocating
// installations, and the users of licences that the inventory does not know.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.Purchases;

namespace GalveTix.Compliance.Database.Impl.API
{
    public static partial class ComplianceDatabase
    {
        private static void RegisterLicenseRelations()
        {
            XpoSession.RegisterProcedure("dbo.SoftwareLicenseContractPaymentScheduleUpdateByTreeGrid", (session, args) =>
            {
                UpdateLicenseContracts(session, Convert.ToInt32(args[0]), args[1].ToString());
                return null;
            });
            // The trees hold every node: the stand-in keeps no state of the grid's opened nodes, so whether the grid is a
            // tree and the keys of the nodes it has expanded narrow nothing.
            XpoSession.RegisterTableFunction("dbo.Grid_ContractPaymentListModelbyLicense", (session, args) =>
                ContractPaymentRows(session, StoredLicenseContracts(session, (int?)args[0]), args[2].ToString()));
            XpoSession.RegisterTableFunction("dbo.GetAllLicenseContractExpiry", (session, args) => LicenseContractExpiry(session));

            XpoSession.RegisterTableFunction("dbo.Grid_LicenseGroupAssignments", (session, args) =>
                LicenseGroupAssignments(session, (int?)args[0], (int?)args[2], (int?)args[3], args[4].ToString()));
            XpoSession.RegisterView(session => session.Query<SoftwareLicenseGroupAssignmentHistory>().ToList().Select(h => new LicenseEnterpriseEntitlementHistory
            {
                SoftwareLicenseGroupAssignmentHistoryID = h.SoftwareLicenseGroupAssignmentHistoryID,
                SoftwareLicenseID = h.SoftwareLicenseID,
                GroupExID = h.GroupExID,
                HistoryDate = h.HistoryDate,
                SoftwareLicenseGroupAssignmentHistoryTypeID = h.SoftwareLicenseGroupAssignmentHistoryTypeID,
                NumberAdded = h.NumberAdded,
                Total = h.Total,
                FromGroupExID = h.FromGroupExID,
                Comments = h.Comments
            }).OrderBy(h => h.HistoryDate).ThenBy(h => h.SoftwareLicenseGroupAssignmentHistoryID));

            // The licences that cover the applications of the installations in @Keys (filled by the pre-SQL from
            // TableLicenseAllocationInstallations, as for the allocation grid).
            XpoSession.RegisterTableFunction("dbo.TableLicenseAllocationRecommendedLicenses", (session, args) =>
            {
                var titleIDs = new HashSet<int>(AllocationKeys(session, session.GetPreSql(typeof(LicenseSearchModel)), args)["Keys"].Select(k => k.SoftwareTitleID));
                var licenseIDs = new HashSet<int>(session.Query<SoftwareTitleLicense>().Where(t => titleIDs.Contains(t.SoftwareTitleID)).Select(t => t.SoftwareLicenseID));
                return LicenseCompliance(session).Where(c => licenseIDs.Contains(c.License.SoftwareLicenseID)).Select(c => new LicenseSearchModel
                {
                    SoftwareLicenseID = c.License.SoftwareLicenseID,
                    Type = c.License.LicenseTypeID,
                    Name = c.License.Name,
                    Publisher = c.Publisher,
                    Version = c.License.Version,
                    Edition = c.License.Edition
                }).ToList();
            });

            // The number of the licences' user allocations whose user is not a known user.
            XpoSession.RegisterTableFunction("dbo.GetUnknownUserCountByLicenseIDs", (session, args) =>
            {
                var licenseIDs = IDs(args[0]) ?? new HashSet<int>();
                var users = new HashSet<int>(session.Query<ComplianceUser>().Select(u => u.ComplianceUserID));
                return new[]
                {
                    new LicenseUnknownUserModel
                    {
                        UnknownUsersCount = session.Query<SoftwareLicenseAllocation>().Count(a => licenseIDs.Contains(a.SoftwareLicenseID)
                            && a.ComplianceUserIDNullable.HasValue && !users.Contains(a.ComplianceUserIDNullable.Value))
                    }
                };
            });
        }

        /// <summary>
        /// The rows of a tree grid's changes document: the attributes of each <c>added</c>, <c>updated</c> and
        /// <c>removed</c> element, by change.
        /// </summary>
        private static List<KeyValuePair<string, Dictionary<string, string>>> TreeChanges(string changesXml)
        {
            if (String.IsNullOrWhiteSpace(changesXml))
            {
                return new List<KeyValuePair<string, Dictionary<string, string>>>();
            }
            return XElement.Parse(changesXml).Elements()
                .Select(e => new KeyValuePair<string, Dictionary<string, string>>(e.Name.LocalName, e.Attributes().ToDictionary(a => a.Name.LocalName, a => a.Value)))
                .ToList();
        }

        private static int? IntAttribute(Dictionary<string, string> row, string name)
        {
            string value;
            return row.TryGetValue(name, out value) && !String.IsNullOrEmpty(value) ? Int32.Parse(value, CultureInfo.InvariantCulture) : (int?)null;
        }

        /// <summary>
        /// The licence's links to contracts and payment schedules, as (contract ID, payment schedule ID or null) pairs.
        /// </summary>
        private static List<Tuple<int, int?>> StoredLicenseContracts(XpoSession session, int? licenseID)
        {
            return ContractLinks(
                session.Query<SoftwareLicenseContract>().Where(c => licenseID.HasValue && c.SoftwareLicenseID == licenseID.Value).Select(c => Tuple.Create(c.SoftwareLicenseContractID, c.ContractID)),
                session.Query<SoftwareLicenseContractPaymentSchedule>().Select(p => Tuple.Create(p.SoftwareLicenseContractID, (int?)p.PaymentScheduleID)));
        }

        /// <summary>
        /// The links to contracts, given as (link ID, contract ID) pairs, and the payment schedules linked to them,
        /// given as (link ID, payment schedule ID) pairs, as (contract ID, payment schedule ID or null) pairs.
        /// </summary>
        private static List<Tuple<int, int?>> ContractLinks(IEnumerable<Tuple<int, int>> contracts, IEnumerable<Tuple<int, int?>> schedules)
        {
            Dictionary<int, int> ids = contracts.ToDictionary(c => c.Item1, c => c.Item2);
            return ids.Values.Select(c => Tuple.Create(c, (int?)null))
                .Concat(schedules.ToList().Where(p => ids.ContainsKey(p.Item1) && p.Item2.HasValue).Select(p => Tuple.Create(ids[p.Item1], p.Item2)))
                .ToList();
        }

        /// <summary>
        /// The links with the changes applied: an added or updated row links its contract (and its payment schedule,
        /// where it names one); a removed contract takes its payment schedules with it.
        /// </summary>
        private static List<Tuple<int, int?>> ApplyContractChanges(List<Tuple<int, int?>> links, string changesXml)
        {
            var result = new List<Tuple<int, int?>>(links);
            foreach (var change in TreeChanges(changesXml))
            {
                int? contractID = IntAttribute(change.Value, "ContractID");
                if (!contractID.HasValue)
                {
                    continue;
                }
                int? scheduleID = IntAttribute(change.Value, "PaymentScheduleID");
                if (change.Key == "removed")
                {
                    result.RemoveAll(l => l.Item1 == contractID.Value && (!scheduleID.HasValue || l.Item2 == scheduleID));
                    continue;
                }
                foreach (var link in new[] { Tuple.Create(contractID.Value, (int?)null), Tuple.Create(contractID.Value, scheduleID) })
                {
                    if (!result.Contains(link))
                    {
                        result.Add(link);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// dbo.SoftwareLicenseContractPaymentScheduleUpdateByTreeGrid: stores the licence's links to contracts and
        /// payment schedules with the tree grid's changes applied.
        /// </summary>
        private static void UpdateLicenseContracts(XpoSession session, int licenseID, string changesXml)
        {
            List<Tuple<int, int?>> links = ApplyContractChanges(StoredLicenseContracts(session, licenseID), changesXml);
            List<SoftwareLicenseContract> contracts = session.Query<SoftwareLicenseContract>().Where(c => c.SoftwareLicenseID == licenseID).ToList();
            var linkIDs = new HashSet<int>(contracts.Select(c => c.SoftwareLicenseContractID));
            foreach (SoftwareLicenseContractPaymentSchedule schedule in session.Query<SoftwareLicenseContractPaymentSchedule>().Where(p => linkIDs.Contains(p.SoftwareLicenseContractID)).ToList())
            {
                session.Delete(schedule);
            }
            foreach (SoftwareLicenseContract contract in contracts)
            {
                session.Delete(contract);
            }
            foreach (IGrouping<int, Tuple<int, int?>> byContract in links.GroupBy(l => l.Item1))
            {
                var contract = new SoftwareLicenseContract { SoftwareLicenseID = licenseID, ContractID = byContract.Key };
                session.Save(contract);
                foreach (int scheduleID in byContract.Where(l => l.Item2.HasValue).Select(l => l.Item2.Value))
                {
                    session.Save(new SoftwareLicenseContractPaymentSchedule { SoftwareLicenseContractID = contract.SoftwareLicenseContractID, PaymentScheduleID = scheduleID });
                }
            }
        }

        /// <summary>
        /// dbo.Grid_ContractPaymentListModelbyLicense and dbo.Grid_ContractPaymentListModelbyAsset: the contracts of the
        /// stored links of the licence or asset, each followed by its payment schedules linked to it, with the unsaved changes applied.
        /// </summary>
        private static List<ContractPaymentTreeListModel> ContractPaymentRows(XpoSession session, List<Tuple<int, int?>> links, string changesXml)
        {
            Dictionary<int, Contract> contracts = session.Query<Contract>().ToDictionary(c => c.ContractID);
            return ApplyContractChanges(links, changesXml)
                .Where(l => contracts.ContainsKey(l.Item1))
                .OrderBy(l => l.Item1).ThenBy(l => l.Item2)
                .Select(l => new ContractPaymentTreeListModel
                {
                    TreeKey = "C" + l.Item1 + (l.Item2.HasValue ? "P" + l.Item2 : String.Empty),
                    TreeParentKey = l.Item2.HasValue ? "C" + l.Item1 : null,
                    TreeLevel = l.Item2.HasValue ? 2 : 1,
                    ContractID = l.Item1,
                    PaymentScheduleID = l.Item2,
                    ContractNo = contracts[l.Item1].ContractNo,
                    ContractName = contracts[l.Item1].ContractName
                })
                .ToList();
        }

        /// <summary>
        /// dbo.GetAllLicenseContractExpiry: the licences linked to contracts that have an end date, ended ones too, by the soonest end.
        /// </summary>
        private static IEnumerable<LicenseListModel> LicenseContractExpiry(XpoSession session)
        {
            Dictionary<int, DateTime?> ends = session.Query<Contract>().ToDictionary(c => c.ContractID, c => c.EndDate);
            Dictionary<int, DateTime> soonest = session.Query<SoftwareLicenseContract>().ToList()
                .Where(l => ends.ContainsKey(l.ContractID) && ends[l.ContractID].HasValue)
                .GroupBy(l => l.SoftwareLicenseID)
                .ToDictionary(g => g.Key, g => g.Min(l => ends[l.ContractID].Value));
            return LicenseRows(session, LicenseCompliance(session).Where(c => soonest.ContainsKey(c.License.SoftwareLicenseID)).OrderBy(c => soonest[c.License.SoftwareLicenseID]));
        }

        /// <summary>
        /// dbo.Grid_LicenseGroupAssignments: the enterprise groups (of the type <paramref name="groupTypeID"/>, and at or
        /// below the group <paramref name="groupID"/>, where given) that the licence assigns entitlements to, with the
        /// unsaved changes applied as saving them does, and the groups above them (up to that group).
        /// </summary>
        private static List<LicensesGroupModel> LicenseGroupAssignments(XpoSession session, int? licenseID, int? groupID, int? groupTypeID, string changesXml)
        {
            Dictionary<string, int> assigned = session.Query<SoftwareLicenseGroupAllocationExInfo>()
                .Where(g => licenseID.HasValue && g.SoftwareLicenseID == licenseID.Value).ToList()
                .ToDictionary(g => g.GroupExID, g => g.Allocated);
            foreach (var change in TreeChanges(changesXml))
            {
                string key;
                change.Value.TryGetValue("TreeKey", out key);
                if (key == null)
                {
                    continue;
                }
                assigned[key] = change.Key == "removed" ? 0 : IntAttribute(change.Value, "CurrentEntitlementCount").GetValueOrDefault() + IntAttribute(change.Value, "EntitlementCount").GetValueOrDefault();
            }
            List<GroupEx> groups = session.Query<GroupEx>().Where(g => !groupTypeID.HasValue || g.GroupTypeID == groupTypeID.Value).ToList();
            GroupEx top = groupID.HasValue ? groups.FirstOrDefault(g => g.GroupID == groupID.Value) : null;
            var shown = new HashSet<string>();
            foreach (GroupEx group in groups.Where(g => assigned.ContainsKey(g.GroupExID) && assigned[g.GroupExID] > 0))
            {
                if (top != null && !group.GroupExID.StartsWith(top.GroupExID, StringComparison.Ordinal))
                {
                    continue;
                }
                shown.UnionWith(groups.Where(g => group.GroupExID.StartsWith(g.GroupExID, StringComparison.Ordinal)
                    && (top == null || g.GroupExID.StartsWith(top.GroupExID, StringComparison.Ordinal))).Select(g => g.GroupExID));
            }
            return groups.Where(g => shown.Contains(g.GroupExID)).OrderBy(g => g.TreePath).Select(g => new LicensesGroupModel
            {
                TreeKey = g.GroupExID,
                TreeParentKey = g.ParentGroupExID,
                TreeLevel = TreeLevel(g),
                GroupID = g.GroupID,
                GroupTypeID = g.GroupTypeID,
                Name = g.GroupCN,
                Path = g.Path,
                EntitlementCount = assigned.ContainsKey(g.GroupExID) ? Math.Max(assigned[g.GroupExID], 0) : 0
            }).ToList();
        }
    }
}
