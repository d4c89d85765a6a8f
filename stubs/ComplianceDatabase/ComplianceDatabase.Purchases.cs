// Stand-in for the product's SQL Server compliance database (part of the database stand-in in
// stubs/ComplianceDatabase): the views, table functions and stored procedures of purchases, each computing its
// answer from the stored purchase orders, lines, entitlement transactions, licences, assets and contracts.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.Purchases;
using Welrotec.Web.Logic.Services.Purchases;

namespace GalveTix.Compliance.Database.Impl.API
{
    public static partial class ComplianceDatabase
    {
        private static void RegisterPurchases()
        {
            XpoSession.RegisterAccessRight<PurchaseOrderDetail>("CMPurchaseOrders");
            XpoSession.RegisterTableFunction("dbo.Grid_PurchaseListModel", (session, args) => PurchaseRows(session));
            XpoSession.RegisterTableFunction("dbo.Grid_UnidentifiedPurchaseListModel", (session, args) =>
            {
                var identified = new HashSet<int>(session.Query<EntitlementTransaction>().Where(t => t.SoftwareLicenseIDNullable != null).Select(t => t.PurchaseOrderDetailID));
                return PurchaseRows(session).Where(p => p.PurchaseOrderDetailID != 0 && !identified.Contains(p.PurchaseOrderDetailID));
            });
            XpoSession.RegisterView(session => PurchaseRows(session).Where(p => p.PurchaseOrderDetailID != 0));
            XpoSession.RegisterView(session => PurchaseRows(session).Where(p => p.PurchaseOrderDetailID != 0).Select(p => new PurchaseSearchModel
            {
                PurchaseOrderDetailID = p.PurchaseOrderDetailID,
                PurchaseOrderID = p.PurchaseOrderID,
                PurchaseOrderNo = p.PurchaseOrderNo,
                ItemDescription = p.ItemDescription,
                PurchaseOrderDetailTypeID = p.TypeID
            }));
            XpoSession.RegisterView(session => UnprocessedPurchases(session));
            XpoSession.RegisterView(session =>
            {
                Dictionary<int, PurchaseOrderDetail> details = session.Query<PurchaseOrderDetail>().ToDictionary(d => d.PurchaseOrderDetailID);
                Dictionary<int, string> licenses = session.Query<SoftwareLicense>().ToDictionary(l => l.SoftwareLicenseID, l => l.Name);
                return session.Query<EntitlementTransaction>().Where(t => t.EntitlementRecommendationStateID == (int)EntitlementRecommendationState.Accepted && details.ContainsKey(t.PurchaseOrderDetailID)).ToList()
                    .Select(t => new EntitlementTransactionProcessedListModel
                    {
                        EntitlementTransactionID = t.EntitlementTransactionID,
                        PurchaseOrderDetailID = t.PurchaseOrderDetailID,
                        ItemDescription = details[t.PurchaseOrderDetailID].ItemDescription,
                        SKU = details[t.PurchaseOrderDetailID].LicensePartNo,
                        SoftwareLicenseID = t.SoftwareLicenseID,
                        LicenseName = licenses.ContainsKey(t.SoftwareLicenseID) ? licenses[t.SoftwareLicenseID] : null,
                        Quantity = t.Quantity
                    });
            });
            XpoSession.RegisterView(session => UnprocessedPurchases(session).Select(p => new LinkingPurchaseListModel
            {
                PurchaseOrderDetailID = p.PurchaseOrderDetailID,
                PurchaseOrderNo = p.PurchaseOrderNo,
                ItemDescription = p.ItemDescription,
                Adjustment = p.AvailableQuantity
            }));
            XpoSession.RegisterView(session => session.Query<Asset>().Select(a => new AssetSearchModel { AssetID = a.AssetID, ShortDescription = a.ShortDescription }));
            XpoSession.RegisterView(session => HistoryRows<PurchaseHistoryListModel>(session, h => h.ObjectType == "PurchaseOrderDetail", (row, h) => row.PurchaseOrderDetailID = h.ObjectID));

            XpoSession.RegisterTableFunction("dbo.Grid_PurchaseLicenseModelByPurchase", (session, args) => PurchaseLicenses(session, (int?)args[0], args[1]));
            XpoSession.RegisterTableFunction("dbo.Grid_AssetListModelByPODetail", (session, args) =>
            {
                int? purchaseID = (int?)args[0];
                var changes = (ListChanges<int>)args[1] ?? new ListChanges<int>();
                return session.Query<Asset>().ToList()
                    .Where(a => (purchaseID != null && a.PurchaseOrderDetailID == purchaseID || changes.Added.Contains(a.AssetID)) && !changes.Removed.Contains(a.AssetID))
                    .Select(a => new PurchaseAssetListModel { AssetID = a.AssetID, ShortDescription = a.ShortDescription });
            });
            XpoSession.RegisterTableFunction("dbo.Grid_EntitlementTransactionRecommendedToLicenses", (session, args) =>
                CandidateLicenses(session, IDs(args[0]) ?? new HashSet<int>(), false));
            XpoSession.RegisterTableFunction("dbo.Grid_EntitlementTransactionRecommendedUpgradeFrom", (session, args) =>
                CandidateLicenses(session, IDs(args[0]) ?? new HashSet<int>(), true));
            XpoSession.RegisterTableFunction("dbo.Grid_EntitlementTransactionMaintenanceContracts", (session, args) =>
            {
                var ids = IDs(args[0]) ?? new HashSet<int>();
                List<PurchaseOrderDetail> details = session.Query<PurchaseOrderDetail>().Where(d => ids.Contains(d.PurchaseOrderDetailID)).ToList();
                var orderIDs = new HashSet<int>(details.Select(d => d.PurchaseOrderID));
                var vendorIDs = new HashSet<int?>(session.Query<PurchaseOrder>().Where(o => orderIDs.Contains(o.PurchaseOrderID) && o.VendorID != null).Select(o => o.VendorID));
                var contractIDs = new HashSet<int?>(details.Select(d => d.ContractIDNullable).Where(c => c != null));
                return session.Query<Contract>().ToList()
                    .Where(c => contractIDs.Contains(c.ContractID) || (c.VendorID != null && vendorIDs.Contains(c.VendorID)))
                    .Select(c => new MaintenanceContractModel { ContractID = c.ContractID, ContractNo = c.ContractNo, ContractName = c.ContractName, EndDate = c.EndDate });
            });

            XpoSession.RegisterProcedure("dbo.SoftwareTitleGetUpgradeDowngradeTitles", (session, args) => UpgradeDowngradeTitles(session, args));
        }

        /// <summary>
        /// The entitlements that a purchase order line buys: its quantity times its quantity per unit.
        /// </summary>
        internal static int EffectiveQuantity(PurchaseOrderDetail detail)
        {
            return detail.Quantity * (detail.QuantityPerUnit ?? 1);
        }

        /// <summary>
        /// The purchase orders with their lines: one row for each line, and one for an order without lines.
        /// </summary>
        private static List<PurchaseListModel> PurchaseRows(XpoSession session)
        {
            ILookup<int, PurchaseOrderDetail> lines = session.Query<PurchaseOrderDetail>().ToList().ToLookup(d => d.PurchaseOrderID);
            return session.Query<PurchaseOrder>().ToList()
                .SelectMany(o => lines[o.PurchaseOrderID].Any()
                    ? lines[o.PurchaseOrderID].Select(d => PurchaseRow(o, d))
                    : new[] { PurchaseRow(o, null) })
                .ToList();
        }

        private static PurchaseListModel PurchaseRow(PurchaseOrder order, PurchaseOrderDetail detail)
        {
            return new PurchaseListModel
            {
                PurchaseOrderDetailID = detail == null ? 0 : detail.PurchaseOrderDetailID,
                PurchaseOrderID = order.PurchaseOrderID,
                PurchaseOrderNo = order.PurchaseOrderNo,
                PurchaseOrderDate = order.PurchaseOrderDate == DateTime.MinValue ? (DateTime?)null : order.PurchaseOrderDate,
                VendorID = order.VendorID ?? 0,
                ItemDescription = detail == null ? null : detail.ItemDescription,
                SKU = detail == null ? null : detail.LicensePartNo,
                Quantity = detail == null ? 0 : detail.Quantity,
                TypeID = detail == null ? 0 : detail.PurchaseOrderDetailTypeID,
                StatusID = detail == null ? 0 : detail.PurchaseOrderDetailStatusID
            };
        }

        /// <summary>
        /// The lines with entitlements that no accepted transaction has given a licence yet, with the licence recommended.
        /// </summary>
        private static List<EntitlementTransactionUnprocessedListModel> UnprocessedPurchases(XpoSession session)
        {
            ILookup<int, EntitlementTransaction> transactions = session.Query<EntitlementTransaction>().ToList().ToLookup(t => t.PurchaseOrderDetailID);
            Dictionary<int, string> orders = session.Query<PurchaseOrder>().ToDictionary(o => o.PurchaseOrderID, o => o.PurchaseOrderNo);
            return session.Query<PurchaseOrderDetail>().ToList()
                .Select(d => new
                {
                    Detail = d,
                    Available = EffectiveQuantity(d) - transactions[d.PurchaseOrderDetailID].Where(t => t.EntitlementRecommendationStateID == (int)EntitlementRecommendationState.Accepted).Sum(t => t.Quantity),
                    Recommended = transactions[d.PurchaseOrderDetailID].FirstOrDefault(t => t.EntitlementRecommendationStateID == (int)EntitlementRecommendationState.Recommended
                        && t.EntitlementTransactionTypeID != (int)EntitlementTransactionType.Other)
                })
                .Where(p => p.Available > 0)
                .Select(p => new EntitlementTransactionUnprocessedListModel
                {
                    PurchaseOrderDetailID = p.Detail.PurchaseOrderDetailID,
                    PurchaseOrderNo = orders.ContainsKey(p.Detail.PurchaseOrderID) ? orders[p.Detail.PurchaseOrderID] : null,
                    ItemDescription = p.Detail.ItemDescription,
                    AvailableQuantity = p.Available,
                    RecommendedLicenseID = p.Recommended == null ? null : p.Recommended.SoftwareLicenseIDNullable,
                    IsDeferred = p.Detail.Deferred
                })
                .ToList();
        }

        /// <summary>
        /// The licences linked to the line by accepted transactions, with the unsaved changes of the edit page applied.
        /// </summary>
        private static IEnumerable<PurchaseLicenseListModel> PurchaseLicenses(XpoSession session, int? purchaseID, object changesXml)
        {
            Dictionary<int, string> names = session.Query<SoftwareLicense>().ToDictionary(l => l.SoftwareLicenseID, l => l.Name);
            var rows = session.Query<EntitlementTransaction>()
                .Where(t => purchaseID != null && t.PurchaseOrderDetailID == purchaseID && t.EntitlementRecommendationStateID == (int)EntitlementRecommendationState.Accepted).ToList()
                .ToDictionary(t => t.SoftwareLicenseID, t => new PurchaseLicenseListModel { LicenseID = t.SoftwareLicenseID, EntitlementTransactionID = t.EntitlementTransactionID, Entitlement = t.Quantity });
            string xml = changesXml == null ? null : changesXml.ToString();
            if (!String.IsNullOrEmpty(xml))
            {
                foreach (XElement change in XElement.Parse(xml).Elements())
                {
                    int licenseID;
                    if (change.Attribute("LicenseID") == null || !Int32.TryParse(change.Attribute("LicenseID").Value, out licenseID))
                    {
                        continue;
                    }
                    if (change.Name.LocalName == "removed")
                    {
                        rows.Remove(licenseID);
                        continue;
                    }
                    PurchaseLicenseListModel row;
                    if (!rows.TryGetValue(licenseID, out row))
                    {
                        row = rows[licenseID] = new PurchaseLicenseListModel { LicenseID = licenseID };
                    }
                    int entitlement;
                    if (change.Attribute("Entitlement") != null && Int32.TryParse(change.Attribute("Entitlement").Value, out entitlement))
                    {
                        row.Entitlement = entitlement;
                    }
                }
            }
            foreach (PurchaseLicenseListModel row in rows.Values)
            {
                string name;
                names.TryGetValue(row.LicenseID, out name);
                row.LicenseName = name;
            }
            return rows.Values.OrderBy(r => r.LicenseID).ToList();
        }

        /// <summary>
        /// The licences of the lines' open transactions and their other candidates: those that would take the
        /// entitlements, or, for an upgrade, those they would be taken from.
        /// </summary>
        private static IEnumerable<CandidateLicenseListModel> CandidateLicenses(XpoSession session, IEnumerable<int> purchaseOrderDetailIDs, bool upgradeFrom)
        {
            var ids = new HashSet<int>(purchaseOrderDetailIDs);
            Dictionary<int, SoftwareLicense> licenses = session.Query<SoftwareLicense>().ToDictionary(l => l.SoftwareLicenseID);
            List<EntitlementTransaction> open = session.Query<EntitlementTransaction>()
                .Where(t => ids.Contains(t.PurchaseOrderDetailID) && t.EntitlementRecommendationStateID == (int)EntitlementRecommendationState.Recommended
                    && (t.EntitlementTransactionTypeID == (int)EntitlementTransactionType.Other) == upgradeFrom).ToList();
            var transactionIDs = new HashSet<int>(open.Select(t => t.EntitlementTransactionID));
            var candidates = open.Where(t => t.SoftwareLicenseIDNullable != null)
                .Select(t => new { t.SoftwareLicenseID, t.LicenseNameMatched, t.PrimaryApplicationMatched, t.MaintenanceSettingsMatched, t.EnterpriseGroupMatched, Priority = 1 })
                .Concat(session.Query<EntitlementTransactionOtherCandidate>().Where(c => transactionIDs.Contains(c.EntitlementTransactionID) && c.UpgradeFrom == upgradeFrom).ToList()
                    .Select(c => new { c.SoftwareLicenseID, c.LicenseNameMatched, c.PrimaryApplicationMatched, c.MaintenanceSettingsMatched, c.EnterpriseGroupMatched, Priority = 2 }));
            Dictionary<int, int> purchased = session.Query<EntitlementTransaction>().ToList().GroupBy(t => t.SoftwareLicenseID).ToDictionary(g => g.Key, g => g.Sum(t => t.Quantity));
            return candidates.Where(c => licenses.ContainsKey(c.SoftwareLicenseID))
                .GroupBy(c => c.SoftwareLicenseID)
                .Select(g => g.OrderBy(c => c.Priority).First())
                .Select(c => new CandidateLicenseListModel
                {
                    SoftwareLicenseID = c.SoftwareLicenseID,
                    LicenseName = licenses[c.SoftwareLicenseID].Name,
                    LicenseNameMatched = c.LicenseNameMatched,
                    PrimaryApplicationMatched = c.PrimaryApplicationMatched,
                    MaintenanceSettingsMatched = c.MaintenanceSettingsMatched,
                    EnterpriseGroupMatched = c.EnterpriseGroupMatched,
                    MatchStrength = new[] { c.LicenseNameMatched, c.PrimaryApplicationMatched, c.MaintenanceSettingsMatched, c.EnterpriseGroupMatched }.Count(m => m),
                    Priority = c.Priority,
                    Purchased = licenses[c.SoftwareLicenseID].NumberPurchased.GetValueOrDefault() + (purchased.ContainsKey(c.SoftwareLicenseID) ? purchased[c.SoftwareLicenseID] : 0),
                    AllowMaintenanceToExpire = licenses[c.SoftwareLicenseID].AllowMaintenanceToExpire
                })
                .OrderBy(c => c.Priority).ThenByDescending(c => c.MatchStrength).ThenBy(c => c.SoftwareLicenseID)
                .ToList();
        }

        /// <summary>
        /// dbo.SoftwareTitleGetUpgradeDowngradeTitles: the titles of the title's product and edition with a lower version,
        /// ranked from 2 by how far below the title's version they are (the title itself ranks 1 where the eleventh
        /// argument, include current, is set).
        /// </summary>
        private static object UpgradeDowngradeTitles(XpoSession session, object[] args)
        {
            Func<int, object> arg = i => ArgumentValue(args.ElementAtOrDefault(i));
            int titleID = Convert.ToInt32(arg(0));
            bool includeCurrent = Convert.ToBoolean(arg(10) ?? false);
            SoftwareTitle title = session.Query<SoftwareTitle>().FirstOrDefault(t => t.SoftwareTitleID == titleID);
            var rows = new List<IDictionary<string, object>>();
            if (title == null)
            {
                return rows;
            }
            Dictionary<int, double> versionWeights = session.Query<SoftwareTitleVersion>().ToDictionary(v => v.SoftwareTitleVersionID, v => v.VersionWeight);
            Func<SoftwareTitle, double?> weight = t => t.SoftwareTitleVersionIDNullable != null && versionWeights.ContainsKey(t.SoftwareTitleVersionIDNullable.Value) ? versionWeights[t.SoftwareTitleVersionIDNullable.Value] : (double?)null;
            double? own = weight(title);
            if (includeCurrent)
            {
                rows.Add(UpgradeRow(title.SoftwareTitleID, 1));
            }
            if (own == null)
            {
                return rows;
            }
            long rank = 2;
            foreach (SoftwareTitle lower in session.Query<SoftwareTitle>().ToList()
                .Where(t => t.SoftwareTitleID != titleID && t.SoftwareTitleProductID == title.SoftwareTitleProductID
                    && t.SoftwareTitleEditionIDNullable == title.SoftwareTitleEditionIDNullable && weight(t) != null && weight(t) < own)
                .OrderByDescending(t => weight(t)))
            {
                rows.Add(UpgradeRow(lower.SoftwareTitleID, rank++));
            }
            return rows;
        }

        private static IDictionary<string, object> UpgradeRow(int softwareTitleID, long ranking)
        {
            return new Dictionary<string, object>
            {
                { "SoftwareTitleID", softwareTitleID },
                { "SoftwareTitleLicenseReasonID", 0 },
                { "Ranking", ranking }
            };
        }
    }
}
