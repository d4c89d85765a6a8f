// Stand-in for the product's SQL Server compliance database (part of the database stand-in in
// stubs/ComplianceDatabase): the licence update proposals grid, the allocation of unlicensed installations
// to licences, and the licence's application, purchase and history grids.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;

namespace GalveTix.Compliance.Database.Impl.API
{
    public static partial class ComplianceDatabase
    {
        /// <summary>
        /// The names of the use rights that a licence takes from its template, by use right name ID (their position, from 1):
        /// the database's table of use right names.
        /// </summary>
        private static readonly string[] s_UseRightNames =
        {
            "CoverOnPremise", "CoverAllCloudProviders", "LicenseMobilityApplies", "ReassignmentTimeLimitApplies",
            "ReassignmentTimeLimit", "ThirdPartyAccessAllowed", "NumberOfProcessorsPerOSE", "TotalNumberOfCoresPerVMPerLicense",
            "NumberOfCoresPerSocket", "MinimumCoresPerHostNullable", "MinimumCoresPerProcessor"
        };

        private static void RegisterLicenseUpdates()
        {
            XpoSession.RegisterTableFunction("dbo.Grid_LicenseUpdatesListModel", (session, args) =>
                LicenseUpdates(session).Where(u => (!u.IsIgnored || Convert.ToBoolean(args[0])) && (!u.IsAccepted || Convert.ToBoolean(args[1]))).ToList());

            // Allocation of unlicensed installations: the grid and the changes read the table variables that
            // their pre-SQL fills from TableLicenseAllocationInstallations; the procedure gets them in its batch.
            XpoSession.RegisterTableFunction("dbo.Grid_LicenseAllocationListModel", (session, args) =>
                AllocationKeys(session, session.GetPreSql(typeof(LicenseAllocationListModel)), args)["Keys"]);
            XpoSession.RegisterTableFunction("dbo.TableLicenseAllocationInstallationsChanges", (session, args) =>
                AllocationChanges(session, session.GetPreSql(typeof(ProcessLicenseAllocationChanges)), args, false));
            XpoSession.RegisterProcedure("dbo.ProcessAllocations", (session, args) =>
                AllocationChanges(session, (string)args[args.Length - 1], args, true)
                    .Select(c => (IDictionary<string, object>)new Dictionary<string, object>
                    {
                        { "SoftwareLicenseID", c.SoftwareLicenseID },
                        { "LicenseName", c.LicenseName },
                        { "AllocationsAdded", c.AllocationsAdded },
                        { "ExemptionsAdded", c.ExemptionsAdded }
                    })
                    .ToList());


            // The applications that a licence covers, with the unsaved changes of the edit form.
            XpoSession.RegisterTableFunction("dbo.Grid_ApplicationListModelByLicense", (session, args) =>
                LicenseApplications(session, (int?)args[0], (ListChanges<int, ApplicationListModel>)args[1], true));
            XpoSession.RegisterTableFunction("dbo.Grid_ManualApplicationListModelByLicense", (session, args) =>
                LicenseApplications(session, (int?)args[0], (ListChanges<int, ApplicationListModel>)args[1], false));
            // The other licences that cover the licence's applications.
            XpoSession.RegisterTableFunction("dbo.Grid_AdditionalApplicationListModelByLicense", (session, args) =>
            {
                int? licenseID = (int?)args[0];
                Dictionary<int, SoftwareLicense> licenses = session.Query<SoftwareLicense>().ToDictionary(l => l.SoftwareLicenseID);
                Dictionary<int, string> titles = session.Query<SoftwareTitle>().ToDictionary(t => t.SoftwareTitleID, t => t.FullName);
                var titleIDs = new HashSet<int>(LicenseApplications(session, licenseID, (ListChanges<int, ApplicationListModel>)args[1], false).Select(a => a.SoftwareTitleID));
                return session.Query<SoftwareTitleLicense>().ToList()
                    .Where(t => titleIDs.Contains(t.SoftwareTitleID) && t.SoftwareLicenseID != licenseID && licenses.ContainsKey(t.SoftwareLicenseID))
                    .Select(t => new AdditionalApplicationListModel
                    {
                        SoftwareTitleID = t.SoftwareTitleID,
                        ApplicationName = titles.ContainsKey(t.SoftwareTitleID) ? titles[t.SoftwareTitleID] : null,
                        SoftwareLicenseID = t.SoftwareLicenseID,
                        LicenseName = licenses[t.SoftwareLicenseID].Name
                    })
                    .ToList();
            });

            XpoSession.RegisterTableFunction("dbo.Grid_RestrictionListModelByLicense", (session, args) =>
                LicenseRestrictions(session, (int?)args[0], (ListChanges<string>)args[1]));

            // The purchases whose entitlements a licence takes, with the unsaved changes of the edit form.
            XpoSession.RegisterTableFunction("dbo.Grid_PurchaseListModelByLicense", (session, args) =>
            {
                int? licenseID = (int?)args[0];
                var changes = (ListChanges<string, LicensePurchaseEditModel>)args[1];
                Dictionary<int, int> quantities = session.Query<EntitlementTransaction>().Where(t => licenseID.HasValue && t.SoftwareLicenseID == licenseID.Value).ToList()
                    .GroupBy(t => t.PurchaseOrderDetailID)
                    .ToDictionary(g => g.Key, g => g.Sum(t => t.Quantity));
                foreach (LicensePurchaseEditModel added in changes.Added.Concat(changes.Updated).Where(p => p.PurchaseOrderDetailID.HasValue))
                {
                    quantities[added.PurchaseOrderDetailID.Value] = added.GetAdjustmentCount().GetValueOrDefault();
                }
                foreach (LicensePurchaseEditModel removed in changes.Removed.Where(p => p.PurchaseOrderDetailID.HasValue))
                {
                    quantities.Remove(removed.PurchaseOrderDetailID.Value);
                }
                return session.Query<PurchaseOrderDetail>().ToList()
                    .Where(d => quantities.ContainsKey(d.PurchaseOrderDetailID))
                    .Select(d => PurchaseRow(d, quantities[d.PurchaseOrderDetailID]))
                    .ToList();
            });
            // The purchases that a new licence may take entitlements from: what is not yet taken by other licences.
            XpoSession.RegisterTableFunction("dbo.Grid_PurchaseListModelLicenseCreation", (session, args) =>
            {
                Dictionary<int, int> taken = session.Query<EntitlementTransaction>().ToList()
                    .GroupBy(t => t.PurchaseOrderDetailID)
                    .ToDictionary(g => g.Key, g => g.Sum(t => t.Quantity));
                return session.Query<PurchaseOrderDetail>().ToList()
                    .Select(d => PurchaseRow(d, d.Quantity - (taken.ContainsKey(d.PurchaseOrderDetailID) ? taken[d.PurchaseOrderDetailID] : 0)))
                    .ToList();
            });
        }

        /// <summary>
        /// The enterprise groups that the licence is restricted to (its scope groups), with the changes of the edit form.
        /// </summary>
        private static List<RestrictionListModel> LicenseRestrictions(XpoSession session, int? licenseID, ListChanges<string> changes)
        {
            SoftwareLicense license = licenseID.HasValue ? session.Query<SoftwareLicense>().FirstOrDefault(l => l.SoftwareLicenseID == licenseID.Value) : null;
            var groupExIDs = new HashSet<string>(((license == null ? null : license.ScopeGroupExIDs) ?? String.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
            groupExIDs.UnionWith(changes.Added);
            groupExIDs.ExceptWith(changes.Removed);
            return session.Query<GroupEx>().ToList()
                .Where(g => groupExIDs.Contains(g.GroupExID))
                .Select(g => new RestrictionListModel { GroupExID = g.GroupExID, GroupTypeID = g.GroupTypeID, Name = g.GroupCN, Path = g.Path })
                .ToList();
        }

        private static LicensePurchaseListModel PurchaseRow(PurchaseOrderDetail detail, int quantity)
        {
            DateTime today = DateTime.Today;
            return new LicensePurchaseListModel
            {
                PurchaseOrderDetailID = detail.PurchaseOrderDetailID,
                IsMaintenanceOnly = detail.MaintenanceOrServiceAgreement,
                IsActive = (!detail.EffectiveDateNullable.HasValue || detail.EffectiveDateNullable.Value <= today)
                    && (!detail.ExpiryDateNullable.HasValue || detail.ExpiryDateNullable.Value >= today),
                AdjustmentCountMaintenance = detail.MaintenanceOrServiceAgreement ? quantity : (int?)null,
                AdjustmentCountNonMaintenance = detail.MaintenanceOrServiceAgreement ? (int?)null : quantity
            };
        }

        /// <summary>
        /// The applications that the licence covers (or, not <paramref name="includeUpDowngrades"/>, those it covers by
        /// name rather than by up- or downgrade rights), with the changes of the edit form applied.
        /// </summary>
        private static List<ApplicationListModel> LicenseApplications(XpoSession session, int? licenseID, ListChanges<int, ApplicationListModel> changes, bool includeUpDowngrades)
        {
            var rows = session.Query<SoftwareTitleLicense>()
                .Where(t => licenseID.HasValue && t.SoftwareLicenseID == licenseID.Value && (includeUpDowngrades || !t.AddedByUpDownGradeRights))
                .Select(t => new ApplicationListModel { SoftwareTitleID = t.SoftwareTitleID, ApplicationLicenseKey = t.LicenseKeyValueNullable })
                .ToList();
            foreach (ApplicationListModel added in changes.Added.Concat(changes.Updated))
            {
                rows.RemoveAll(a => a.SoftwareTitleID == added.SoftwareTitleID);
                rows.Add(added);
            }
            rows.RemoveAll(a => changes.Removed.Any(r => r.SoftwareTitleID == a.SoftwareTitleID));
            return rows;
        }

        /// <summary>
        /// The stored update proposals of the licences, with the licences' current values.
        /// </summary>
        private static IEnumerable<LicenseUpdatesListModel> LicenseUpdates(XpoSession session)
        {
            Dictionary<int, SoftwareLicense> licenses = session.Query<SoftwareLicense>().ToDictionary(l => l.SoftwareLicenseID);
            Dictionary<int, string> titles = session.Query<SoftwareTitle>().ToDictionary(t => t.SoftwareTitleID, t => t.FullName);
            Dictionary<int, string> types = session.Query<SoftwareLicenseType>().ToDictionary(t => t.SoftwareLicenseTypeID, t => t.TypeDefaultValue);
            int ignored = (int)SoftwareLicenseProposalType.Ignored;

            foreach (SoftwareTitleLicenseProposal proposal in session.Query<SoftwareTitleLicenseProposal>().ToList().Where(p => licenses.ContainsKey(p.SoftwareLicenseID)))
            {
                bool covered = session.Query<SoftwareTitleLicense>().Any(t => t.SoftwareLicenseID == proposal.SoftwareLicenseID && t.SoftwareTitleID == proposal.SoftwareTitleID);
                yield return new LicenseUpdatesListModel
                {
                    ID = String.Format("{0}_{1}_{2}", "Title", proposal.SoftwareLicenseID, proposal.SoftwareTitleID),
                    SoftwareLicenseID = proposal.SoftwareLicenseID,
                    LicenseName = licenses[proposal.SoftwareLicenseID].Name,
                    UpdateType = "Title",
                    ItemName = titles.ContainsKey(proposal.SoftwareTitleID) ? titles[proposal.SoftwareTitleID] : null,
                    ProposedValue = titles.ContainsKey(proposal.SoftwareTitleID) ? titles[proposal.SoftwareTitleID] : null,
                    IsIgnored = proposal.SoftwareLicenseProposalStatusID == ignored,
                    IsAccepted = covered
                };
            }

            foreach (SoftwareLicenseTypeChangeProposal proposal in session.Query<SoftwareLicenseTypeChangeProposal>().ToList().Where(p => licenses.ContainsKey(p.SoftwareLicenseID)))
            {
                SoftwareLicense license = licenses[proposal.SoftwareLicenseID];
                yield return new LicenseUpdatesListModel
                {
                    ID = String.Format("{0}_{1}_{2}", "LicenseType", proposal.SoftwareLicenseID, proposal.ProposedSoftwareLicenseTypeID),
                    SoftwareLicenseID = proposal.SoftwareLicenseID,
                    LicenseName = license.Name,
                    UpdateType = "LicenseType",
                    ItemName = "LicenseType",
                    CurrentValue = types.ContainsKey(license.LicenseTypeID) ? types[license.LicenseTypeID] : null,
                    ProposedValue = types.ContainsKey(proposal.ProposedSoftwareLicenseTypeID) ? types[proposal.ProposedSoftwareLicenseTypeID] : null,
                    IsIgnored = proposal.SoftwareLicenseProposalStatusID == ignored,
                    IsAccepted = license.LicenseTypeID == proposal.ProposedSoftwareLicenseTypeID
                };
            }

            foreach (SoftwareLicenseUseRightProposal proposal in session.Query<SoftwareLicenseUseRightProposal>().ToList().Where(p => licenses.ContainsKey(p.SoftwareLicenseID)))
            {
                string name = s_UseRightNames[proposal.SoftwareLicenseUseRightNameID - 1];
                SoftwareLicenseUseRight useRight = session.Query<SoftwareLicenseUseRight>().FirstOrDefault(r => r.SoftwareLicenseID == proposal.SoftwareLicenseID);
                object current = useRight == null ? null : typeof(SoftwareLicenseUseRight).GetProperty(name).GetValue(useRight);
                string currentValue = current == null ? null : Convert.ToString(current, CultureInfo.InvariantCulture);
                yield return new LicenseUpdatesListModel
                {
                    ID = String.Format("{0}_{1}_{2}_{3}", "UseRight", proposal.SoftwareLicenseID, proposal.SoftwareLicenseUseRightNameID, proposal.IsSoftwareTitleProductIDNull ? 0 : proposal.SoftwareTitleProductID),
                    SoftwareLicenseID = proposal.SoftwareLicenseID,
                    LicenseName = licenses[proposal.SoftwareLicenseID].Name,
                    UpdateType = "UseRight",
                    ItemName = name,
                    CurrentValue = currentValue,
                    ProposedValue = proposal.ProposedValue,
                    Conflicted = proposal.Conflicted,
                    IsIgnored = proposal.SoftwareLicenseProposalStatusID == ignored,
                    IsAccepted = currentValue == proposal.ProposedValue
                };
            }
        }

        /// <summary>
        /// The rows of the table variables that the T-SQL text declares and fills from
        /// <c>TableLicenseAllocationInstallations(keys, applications, products, licences)</c>, by variable name;
        /// a placeholder {n} in the function's arguments takes the n-th argument.
        /// </summary>
        private static Dictionary<string, List<LicenseAllocationListModel>> AllocationKeys(XpoSession session, string preSql, object[] args)
        {
            var variables = new Dictionary<string, List<LicenseAllocationListModel>>(StringComparer.OrdinalIgnoreCase);
            foreach (Match declare in Regex.Matches(preSql ?? String.Empty, @"DECLARE\s+@(\w+)", RegexOptions.IgnoreCase))
            {
                variables[declare.Groups[1].Value] = new List<LicenseAllocationListModel>();
            }
            // SQL Server would run the whole pre-SQL batch. This stub only uses a regex to pick
            // out statements of the form INSERT INTO @name SELECT * FROM
            // TableLicenseAllocationInstallations(...) and skips every other statement in the
            // text.
            foreach (Match insert in Regex.Matches(preSql ?? String.Empty, @"INSERT\s+INTO\s+@(\w+)\s+SELECT\s+\*\s+FROM\s+(?:dbo\.)?TableLicenseAllocationInstallations\s*\(([^)]*)\)", RegexOptions.IgnoreCase))
            {
                // SQL Server would evaluate each argument expression, but here only a {n}
                // placeholder takes a value, from args[n]. Any literal, variable or other
                // expression becomes null, which IDs then treats as no filter.
                object[] values = insert.Groups[2].Value.Split(',')
                    .Select(a => a.Trim())
                    .Select(a => a.StartsWith("{") ? args[Int32.Parse(a.Trim('{', '}'))] : null)
                    .ToArray();
                variables[insert.Groups[1].Value] = UnlicensedInstallations(session, IDs(values[0]), IDs(values[1]), IDs(values[2]), IDs(values[3]));
            }
            return variables;
        }

        /// <summary>
        /// The IDs of a list, comma- or space-separated; null where there is no list (no filter).
        /// </summary>
        private static HashSet<int> IDs(object list)
        {
            string text = list as string;
            return String.IsNullOrWhiteSpace(text)
                ? null
                : new HashSet<int>(IDsOf(text, ',', ' '));
        }

        /// <summary>
        /// The installations of applications that licences cover, where the computer has no allocation (or exemption) on any
        /// licence that covers the application; each with the first of those licences (of the licences filtered on).
        /// </summary>
        private static List<LicenseAllocationListModel> UnlicensedInstallations(XpoSession session, HashSet<int> keys, HashSet<int> titleIDs, HashSet<int> productIDs, HashSet<int> licenseIDs)
        {
            Dictionary<int, SoftwareLicense> licenses = session.Query<SoftwareLicense>().ToDictionary(l => l.SoftwareLicenseID);
            Dictionary<int, SoftwareTitle> titles = session.Query<SoftwareTitle>().ToDictionary(t => t.SoftwareTitleID);
            Dictionary<int, string> computers = session.Query<ComplianceComputer>().ToDictionary(c => c.ComplianceComputerID, c => c.ComputerName);
            ILookup<int, int> coveringLicenses = session.Query<SoftwareTitleLicense>().ToList()
                .Where(t => licenses.ContainsKey(t.SoftwareLicenseID))
                .ToLookup(t => t.SoftwareTitleID, t => t.SoftwareLicenseID);
            var allocated = new HashSet<Tuple<int, int>>(session.Query<SoftwareLicenseAllocation>().ToList()
                .Where(a => a.ComplianceComputerIDNullable.HasValue)
                .Select(a => Tuple.Create(a.SoftwareLicenseID, a.ComplianceComputerIDNullable.Value)));

            var rows = new List<LicenseAllocationListModel>();
            foreach (InstalledSoftware installation in session.Query<InstalledSoftware>().ToList().OrderBy(i => i.InstalledSoftwareID))
            {
                List<int> covering = coveringLicenses[installation.SoftwareTitleID].Distinct().ToList();
                SoftwareTitle title;
                if (covering.Count == 0
                    || !titles.TryGetValue(installation.SoftwareTitleID, out title)
                    || covering.Any(l => allocated.Contains(Tuple.Create(l, installation.ComplianceComputerID)))
                    || (keys != null && !keys.Contains(installation.InstalledSoftwareID))
                    || (titleIDs != null && !titleIDs.Contains(installation.SoftwareTitleID))
                    || (productIDs != null && !productIDs.Contains(title.SoftwareTitleProductID)))
                {
                    continue;
                }
                List<int> candidates = covering.Where(l => licenseIDs == null || licenseIDs.Contains(l)).OrderBy(l => l).ToList();
                if (candidates.Count == 0)
                {
                    continue;
                }
                rows.Add(new LicenseAllocationListModel
                {
                    ID = installation.InstalledSoftwareID,
                    ComplianceComputerID = installation.ComplianceComputerID,
                    ComputerName = computers.ContainsKey(installation.ComplianceComputerID) ? computers[installation.ComplianceComputerID] : null,
                    SoftwareTitleID = installation.SoftwareTitleID,
                    ApplicationName = title.FullName,
                    SoftwareLicenseID = candidates[0],
                    LicenseName = licenses[candidates[0]].Name
                });
            }
            return rows;
        }

        /// <summary>
        /// The allocations (or exemptions) that allocating the installations of @Keys makes, by licence: each to its own
        /// licence, or, with a licence to allocate to (argument 1), those of @KeysForLicense to that licence. Arguments
        /// 2 to 4: the allocation status, the exemption reason and the action (DoAllocation or DoExemption).
        /// With <paramref name="save"/>, the allocations are stored.
        /// </summary>
        private static List<ProcessLicenseAllocationChanges> AllocationChanges(XpoSession session, string preSql, object[] args, bool save)
        {
            Dictionary<string, List<LicenseAllocationListModel>> variables = AllocationKeys(session, preSql, args);
            int? allocateToLicenseID = (int?)args[1];
            bool exemption = String.Equals((string)args[4], "DoExemption", StringComparison.OrdinalIgnoreCase);
            List<LicenseAllocationListModel> keys = variables.ContainsKey("Keys") ? variables["Keys"] : new List<LicenseAllocationListModel>();
            IEnumerable<Tuple<int, int>> allocations;
            if (allocateToLicenseID.HasValue)
            {
                var forLicense = new HashSet<int>((variables.ContainsKey("KeysForLicense") ? variables["KeysForLicense"] : new List<LicenseAllocationListModel>()).Select(k => k.ID));
                allocations = keys.Where(k => forLicense.Contains(k.ID)).Select(k => Tuple.Create(allocateToLicenseID.Value, k.ComplianceComputerID));
            }
            else
            {
                allocations = keys.Select(k => Tuple.Create(k.SoftwareLicenseID, k.ComplianceComputerID));
            }

            Dictionary<int, SoftwareLicense> licenses = session.Query<SoftwareLicense>().ToDictionary(l => l.SoftwareLicenseID);
            var changes = new List<ProcessLicenseAllocationChanges>();
            int nextID = session.Query<SoftwareLicenseAllocation>().Select(a => a.SoftwareLicenseAllocationID).DefaultIfEmpty(0).Max() + 1;
            foreach (IGrouping<int, Tuple<int, int>> byLicense in allocations.Distinct().GroupBy(a => a.Item1).OrderBy(g => g.Key))
            {
                int count = byLicense.Count();
                changes.Add(new ProcessLicenseAllocationChanges
                {
                    SoftwareLicenseID = byLicense.Key,
                    LicenseName = licenses.ContainsKey(byLicense.Key) ? licenses[byLicense.Key].Name : null,
                    AllocationsAdded = exemption ? 0 : count,
                    ExemptionsAdded = exemption ? count : 0
                });
                if (!save)
                {
                    continue;
                }
                foreach (Tuple<int, int> allocation in byLicense)
                {
                    session.Save(new SoftwareLicenseAllocation(allocation.Item1, allocation.Item2, null, null, null, null, null)
                    {
                        SoftwareLicenseAllocationID = nextID++,
                        NumberAllocated = exemption ? 0 : 1,
                        SoftwareLicenseAllocationStatusID = (int?)args[2] ?? 1,
                        SoftwareLicenseExemptionReasonIDNullable = exemption ? (int?)args[3] : null
                    });
                }
            }
            return changes;
        }
    }
}
