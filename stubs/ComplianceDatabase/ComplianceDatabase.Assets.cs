// Stand-in for the product's SQL Server compliance database (part of the database stand-in in
// stubs/ComplianceDatabase): the views, table functions and stored procedures of hardware assets, each
// computing its answer from the stored rows.
using System;
using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;

namespace GalveTix.Compliance.Database.Impl.API
{
    public static partial class ComplianceDatabase
    {
        private static void RegisterAssets()
        {
            XpoSession.RegisterView(session => session.Query<AssetType>().Select(t => new AssetTypeI18N
            {
                AssetTypeID = t.AssetTypeID,
                AssetTypeName = t.DefaultValue,
                ManagedType = t.ManagedType,
                BitwiseValue = t.BitwiseValue
            }));
            XpoSession.RegisterView(session => AssetRows<AssetsListModel>(session));
            XpoSession.RegisterView(session => AssetRows<AssetsListManagedModel>(session));
            XpoSession.RegisterView(session => AssetRows<AssetAwaitingInventory>(session)
                .Where(a => a.ManagedType && !session.Query<ComplianceComputer>().Any(c => c.AssetID == a.AssetID)));
            XpoSession.RegisterView(session => session.Query<Asset>().Select(a => new AssetSearchModel { AssetID = a.AssetID, ShortDescription = a.ShortDescription }));
            XpoSession.RegisterView(session => HistoryRows<AssetHistoryListModel>(session, h => h.ObjectType == "Asset", (row, h) => row.AssetID = h.ObjectID));
            XpoSession.RegisterView(session => HistoryRows<AssetChangesListModel>(session, h => h.ComplianceComputerID.HasValue, (row, h) =>
            {
                row.ComplianceComputerID = h.ComplianceComputerID;
                row.NeedsApproval = h.NeedsApproval;
            }));
            XpoSession.RegisterTableFunction("dbo.Grid_SubassetListModelbyAsset", (session, args) =>
            {
                HashSet<int> ids = WithChanges(session.Query<Asset>().Where(a => args[0] != null && a.ParentAssetID == Convert.ToInt32(args[0])).Select(a => a.AssetID), (ListChanges<int>)args[1]);
                return session.Query<Asset>().Where(a => ids.Contains(a.AssetID)).OrderBy(a => a.AssetID)
                    .Select(a => new SubAssetsListModel { AssetID = a.AssetID, ShortDescription = a.ShortDescription }).ToList();
            });
            XpoSession.RegisterTableFunction("dbo.Grid_PuchaseListModelbyAsset", (session, args) =>
            {
                HashSet<int> ids = WithChanges(session.Query<AssetPurchaseOrderDetail>().Where(l => args[0] != null && l.AssetID == Convert.ToInt32(args[0])).Select(l => l.PurchaseOrderDetailID), (ListChanges<int>)args[1]);
                return session.Query<PurchaseOrderDetail>().Where(d => ids.Contains(d.PurchaseOrderDetailID)).OrderBy(d => d.PurchaseOrderDetailID)
                    .Select(d => new ContractPurchaseListModel { PurchaseOrderDetailID = d.PurchaseOrderDetailID }).ToList();
            });
            XpoSession.RegisterTableFunction("dbo.Grid_ContractPaymentListModelbyAsset", (session, args) =>
                ContractPaymentRows(session, StoredAssetContracts(session, args[0] == null ? (int?)null : Convert.ToInt32(args[0])), Convert.ToString(args[2])));
            XpoSession.RegisterProcedure("dbo.AssetContractPaymentScheduleUpdateByTreeGrid", (session, args) =>
            {
                UpdateAssetContracts(session, Convert.ToInt32(args[0]), Convert.ToString(args[1]));
                return null;
            });
            XpoSession.RegisterTableFunction("dbo.Grid_DuplicateAssetListModel", (session, args) => DuplicateAssets(session, Convert.ToString(args[0])));
        }

        /// <summary>
        /// The assets with their type's managed state and the asset compliance status of the computer that is their inventory.
        /// </summary>
        private static IEnumerable<T> AssetRows<T>(XpoSession session) where T : AssetsListModel, new()
        {
            Dictionary<int, bool> managed = session.Query<AssetType>().ToDictionary(t => t.AssetTypeID, t => t.ManagedType);
            Dictionary<int, int?> status = session.Query<ComplianceComputer>().Where(c => c.AssetID != 0).ToList()
                .GroupBy(c => c.AssetID).ToDictionary(g => g.Key, g => g.First().AssetComplianceStatusIDNullable);
            return session.Query<Asset>().ToList().Select(a => new T
            {
                AssetID = a.AssetID,
                ShortDescription = a.ShortDescription,
                ManagedType = managed.ContainsKey(a.AssetTypeID) && managed[a.AssetTypeID],
                AssetComplianceStatusID = status.ContainsKey(a.AssetID) ? status[a.AssetID] : null
            }).ToList();
        }

        /// <summary>
        /// The asset's links to contracts (AssetContract) and, through them, to payment schedules
        /// (AssetContractPaymentSchedule), as (contract ID, payment schedule ID or null) pairs.
        /// </summary>
        private static List<Tuple<int, int?>> StoredAssetContracts(XpoSession session, int? assetID)
        {
            return ContractLinks(
                session.Query<AssetContract>().Where(c => assetID.HasValue && c.AssetID == assetID.Value).Select(c => Tuple.Create(c.AssetContractID, c.ContractID)),
                session.Query<AssetContractPaymentSchedule>().Select(p => Tuple.Create(p.AssetContractID, p.PaymentScheduleID)));
        }

        /// <summary>
        /// dbo.AssetContractPaymentScheduleUpdateByTreeGrid: stores the asset's links to contracts and payment schedules
        /// with the tree grid's changes applied; the links that stay keep their rows.
        /// </summary>
        private static void UpdateAssetContracts(XpoSession session, int assetID, string changesXml)
        {
            List<Tuple<int, int?>> links = ApplyContractChanges(StoredAssetContracts(session, assetID), changesXml);
            Dictionary<int, AssetContract> contracts = session.Query<AssetContract>().Where(c => c.AssetID == assetID).ToDictionary(c => c.AssetContractID);
            foreach (AssetContractPaymentSchedule schedule in session.Query<AssetContractPaymentSchedule>().Where(p => contracts.ContainsKey(p.AssetContractID)).ToList()
                .Where(p => !links.Contains(Tuple.Create(contracts[p.AssetContractID].ContractID, p.PaymentScheduleID))))
            {
                session.Delete(schedule);
            }
            foreach (AssetContract contract in contracts.Values.Where(c => !links.Any(l => l.Item1 == c.ContractID)))
            {
                session.Delete(contract);
            }
            foreach (Tuple<int, int?> link in links.Except(StoredAssetContracts(session, assetID)).ToList())
            {
                AssetContract contract = session.Query<AssetContract>().FirstOrDefault(c => c.AssetID == assetID && c.ContractID == link.Item1);
                if (contract == null)
                {
                    contract = new AssetContract { AssetID = assetID, ContractID = link.Item1 };
                    session.Save(contract);
                }
                if (link.Item2.HasValue)
                {
                    session.Save(new AssetContractPaymentSchedule { AssetContractID = contract.AssetContractID, PaymentScheduleID = link.Item2 });
                }
            }
        }

        /// <summary>
        /// dbo.Grid_DuplicateAssetListModel: the assets that share a serial number with one of the listed assets and
        /// with at least one other asset.
        /// </summary>
        private static List<AssetSerialNumListModel> DuplicateAssets(XpoSession session, string assetIDs)
        {
            var ids = new HashSet<int>(IDsOf(assetIDs));
            List<Asset> assets = session.Query<Asset>().Where(a => !String.IsNullOrEmpty(a.SerialNumber)).ToList();
            var serials = new HashSet<string>(assets.Where(a => ids.Contains(a.AssetID)).Select(a => a.SerialNumber), StringComparer.OrdinalIgnoreCase);
            return assets.Where(a => serials.Contains(a.SerialNumber))
                .GroupBy(a => a.SerialNumber, StringComparer.OrdinalIgnoreCase).Where(g => g.Count() > 1).SelectMany(g => g)
                .OrderBy(a => a.SerialNumber).ThenBy(a => a.AssetID)
                .Select(a => new AssetSerialNumListModel { AssetID = a.AssetID, ShortDescription = a.ShortDescription, SerialNumber = a.SerialNumber })
                .ToList();
        }
    }
}
