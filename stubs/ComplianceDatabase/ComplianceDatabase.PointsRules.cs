// Stand-in for the product's SQL Server compliance database (part of the database stand-in in
// stubs/ComplianceDatabase): the views, table functions and stored procedures of points rule sets and
// their rules, each computing its answer from the stored rows.
using System;
using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels.PointsRuleSets;

namespace GalveTix.Compliance.Database.Impl.API
{
    public static partial class ComplianceDatabase
    {
        private static void RegisterPointsRules()
        {
            XpoSession.RegisterView(session => session.Query<SoftwareLicensePointsRuleSet>().Select(s => new PointsRuleSetListModel
            {
                PointsRuleSetID = s.SoftwareLicensePointsRuleSetID,
                Name = s.Description,
                LicenseType = s.SoftwareLicenseTypeID,
                IsShared = s.IsShared
            }));
            XpoSession.RegisterView(session => session.Query<SoftwareLicensePointsRuleSet>().Select(s => new PointsRuleSetSearchModel
            {
                PointsRuleSetID = s.SoftwareLicensePointsRuleSetID,
                Name = s.Description,
                LicenseType = s.SoftwareLicenseTypeID
            }));

            XpoSession.RegisterTableFunction("dbo.Grid_GetLicensesByPointsRuleSetID", (session, args) =>
                session.Query<SoftwareLicense>()
                    .Where(l => l.SoftwareLicensePointsRuleSetIDNullable == Convert.ToInt32(args[0]))
                    .Select(l => new PointsRuleSetLicense { LicenseID = l.SoftwareLicenseID, LicenseName = l.Name, PointsRuleSetID = Convert.ToInt32(args[0]) }));
            XpoSession.RegisterTableFunction("dbo.Grid_PointsRuleSetPointsRules", (session, args) =>
                PointsRules(session, Convert.ToInt32(args[0]), (ListChanges<int, PointsRuleEditModel>)args[1]));

            XpoSession.RegisterProcedure("dbo.SoftwareLicensePointsRuleSetDeleteByManySoftwareLicensePointsRuleSetIDs", (session, args) =>
            {
                var ids = new HashSet<int>((IEnumerable<int>)args[0]);
                if (session.Query<SoftwareLicense>().Any(l => l.SoftwareLicensePointsRuleSetIDNullable.HasValue && ids.Contains(l.SoftwareLicensePointsRuleSetIDNullable.Value)))
                {
                    // Where a licence still uses one of the sets, this stub throws an
                    // InvalidOperationException that carries the text of SQL Server's
                    // reference-constraint message; SQL Server itself raises error 547, which
                    // ADO.NET reports as a SqlException, so a caller that catches SqlException or
                    // checks the error number will not see it here.
                    throw new InvalidOperationException(
                        "The DELETE statement conflicted with the REFERENCE constraint \"FK_SoftwareLicense_SoftwareLicensePointsRuleSet\": a licence uses the points rule set.");
                }
                foreach (SoftwareLicensePointsRuleSet set in session.Query<SoftwareLicensePointsRuleSet>().Where(s => ids.Contains(s.SoftwareLicensePointsRuleSetID)).ToList())
                {
                    session.Delete(set);
                }
                return null;
            });
        }

        /// <summary>
        /// The rules of the set, with the unsaved changes applied: the added rules are among them, the updated
        /// ones show their new values and the removed ones are gone.
        /// </summary>
        private static IEnumerable<PointsRuleModel> PointsRules(XpoSession session, int setID, ListChanges<int, PointsRuleEditModel> changes)
        {
            changes = changes ?? new ListChanges<int, PointsRuleEditModel>();
            bool isShared = session.Query<SoftwareLicensePointsRuleSet>().Any(s => s.SoftwareLicensePointsRuleSetID == setID && s.IsShared);
            var removed = new HashSet<int>(changes.Removed.Select(r => r.PointsRuleID));
            var updated = changes.Updated.GroupBy(r => r.PointsRuleID).ToDictionary(g => g.Key, g => g.Last());
            var links = session.Query<SoftwareLicensePointsRuleCloudServiceProvider>().ToList();
            var rules = session.Query<SoftwareLicensePointsRule>()
                .Where(r => r.SoftwareLicensePointsRuleSetID == setID && !removed.Contains(r.SoftwareLicensePointsRuleID))
                .ToList()
                .Select(r => updated.ContainsKey(r.SoftwareLicensePointsRuleID)
                    ? FromEditModel(updated[r.SoftwareLicensePointsRuleID], setID, isShared)
                    : FromRule(r, links.Where(l => l.SoftwareLicensePointsRuleID == r.SoftwareLicensePointsRuleID).Select(l => l.CloudServiceProviderID), isShared));
            return rules.Concat(changes.Added.Where(r => !removed.Contains(r.PointsRuleID)).Select(r => FromEditModel(r, setID, isShared))).ToList();
        }

        private static PointsRuleModel FromRule(SoftwareLicensePointsRule rule, IEnumerable<int> providerIDs, bool isShared)
        {
            var ids = providerIDs.OrderBy(id => id).ToList();
            return new PointsRuleModel
            {
                PointsRuleID = rule.SoftwareLicensePointsRuleID,
                PointsRuleSetID = rule.SoftwareLicensePointsRuleSetID,
                PointsRuleName = rule.Description,
                IsCustom = rule.IsCustom,
                IsShared = isShared,
                Points = rule.Points,
                ProcessorType = rule.ProcessorType,
                ComputerModelNumber = rule.ComputerModelNo,
                MinSockets = rule.MinSockets,
                MaxSockets = rule.MaxSockets,
                MinCoresPerSocket = rule.MinCoresPerSocket,
                MaxCoresPerSocket = rule.MaxCoresPerSocket,
                MinCores = rule.MinCores,
                MaxCores = rule.MaxCores,
                MinProcessors = rule.MinProcessors,
                MaxProcessors = rule.MaxProcessors,
                MinClockSpeed = rule.MinClockSpeed,
                MaxClockSpeed = rule.MaxClockSpeed,
                EarliestPurchaseDate = rule.MinPurchaseDateNullable,
                LatestPurchaseDate = rule.MaxPurchaseDateNullable,
                MinResource = rule.MinResource,
                MaxResource = rule.MaxResource,
                MinUsers = rule.MinUsers,
                MaxUsers = rule.MaxUsers,
                CloudServiceProviders = ids.Count == 0 ? null : String.Join(",", ids),
                CoverAllCloudProviders = rule.CoverAllCloudProviders,
                CoverOnPremise = rule.CoverOnPremise
            };
        }

        private static PointsRuleModel FromEditModel(PointsRuleEditModel rule, int setID, bool isShared)
        {
            var options = rule.HostedLocationOptions;
            var ids = (options != null && options.CloudHostingProviders != null
                    ? options.CloudHostingProviders.Where(p => p.Selected).Select(p => p.CloudServiceProviderID)
                    : rule.ListOfSelectedCloudProviderIds ?? Enumerable.Empty<int>())
                .OrderBy(id => id)
                .ToList();
            return new PointsRuleModel
            {
                PointsRuleID = rule.PointsRuleID,
                PointsRuleSetID = setID,
                PointsRuleName = rule.PointsRuleName,
                IsCustom = rule.IsCustom,
                IsShared = isShared,
                Points = rule.Points,
                ProcessorType = rule.ProcessorType,
                ComputerModelNumber = rule.ComputerModelNumber,
                MinSockets = rule.MinSockets,
                MaxSockets = rule.MaxSockets,
                MinCoresPerSocket = rule.MinCoresPerSocket,
                MaxCoresPerSocket = rule.MaxCoresPerSocket,
                MinCores = rule.MinCores,
                MaxCores = rule.MaxCores,
                MinProcessors = rule.MinProcessors,
                MaxProcessors = rule.MaxProcessors,
                MinClockSpeed = rule.MinClockSpeed,
                MaxClockSpeed = rule.MaxClockSpeed,
                EarliestPurchaseDate = rule.EarliestPurchaseDate,
                LatestPurchaseDate = rule.LatestPurchaseDate,
                MinResource = rule.MinResource,
                MaxResource = rule.MaxResource,
                MinUsers = rule.MinUsers,
                MaxUsers = rule.MaxUsers,
                CloudServiceProviders = ids.Count == 0 ? null : String.Join(",", ids),
                CoverAllCloudProviders = options != null && options.AnyCloudServiceProviders,
                CoverOnPremise = options != null && options.OnPremises
            };
        }
    }

    public partial class ComplianceProcedures
    {
        /// <summary>
        /// dbo.SoftwareLicensePointsRuleSetDeleteByManySoftwareLicensePointsRuleSetIDs
        /// </summary>
        public void SoftwareLicensePointsRuleSetDeleteByManySoftwareLicensePointsRuleSetIDs(IEnumerable<int> softwareLicensePointsRuleSetIDs)
        {
            m_Layer.GetXpoSession().ExecuteProcedure("dbo.SoftwareLicensePointsRuleSetDeleteByManySoftwareLicensePointsRuleSetIDs", softwareLicensePointsRuleSetIDs.ToList());
        }
    }
}
