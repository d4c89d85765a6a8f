// Stand-in for the product's SQL Server compliance database (part of the database stand-in in
// stubs/ComplianceDatabase): the views, table functions and stored procedures of vendors.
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
        private static void RegisterVendors()
        {
            XpoSession.RegisterView(session => session.Query<Vendor>().Select(v => new VendorListModel { VendorID = v.VendorID, Name = v.VendorName }));
            XpoSession.RegisterView(session => session.Query<Vendor>().Select(v => new PublisherListModel { VendorID = v.VendorID, Name = v.VendorName }));
            XpoSession.RegisterView(session => session.Query<Vendor>().Select(v => new SupplierListModel { VendorID = v.VendorID, Name = v.VendorName }));
            XpoSession.RegisterView(session => session.Query<Vendor>().Select(v => new ContractVendorListModel { VendorID = v.VendorID, Name = v.VendorName }));
            XpoSession.RegisterView(session => HistoryRows<VendorHistoryListModel>(session, h => h.ObjectType == "Vendor", (row, h) => row.VendorID = h.ObjectID));

            XpoSession.RegisterTableFunction("dbo.Grid_PurchaseListModelByVendor", (session, args) =>
                PurchaseRows(session, session.Query<PurchaseOrder>().Where(p => p.VendorID == (int?)args[0]), (int?)args[0]));
            XpoSession.RegisterTableFunction("dbo.Grid_AssetsListModelByVendor", (session, args) =>
                WithChanges(session.Query<Asset>(), a => a.AssetID, a => a.VendorID, (int?)args[0], (ListChanges<int>)args[1])
                    .Select(a => new VendorAssetsListModel { VendorID = (int?)args[0] ?? 0, AssetID = a.AssetID, ShortDescription = a.ShortDescription }));
            XpoSession.RegisterTableFunction("dbo.Grid_ContractsListModelByVendor", (session, args) =>
                WithChanges(session.Query<Contract>(), c => c.ContractID, c => c.VendorID, (int?)args[0], (ListChanges<int>)args[1])
                    .Select(c => new VendorContractsListModel { VendorID = (int?)args[0] ?? 0, ContractID = c.ContractID, ContractNo = c.ContractNo, ContractName = c.ContractName }));

            XpoSession.RegisterProcedure("dbo.UpdateVendorRelatedAssets", (session, args) => UpdateVendorRelated<Asset>(session, a => a.AssetID, (a, v) => a.VendorID = v, args));
            XpoSession.RegisterProcedure("dbo.UpdateVendorRelatedPurchases", (session, args) => UpdateVendorRelated<PurchaseOrder>(session, p => p.PurchaseOrderID, (p, v) => p.VendorID = v, args));
            XpoSession.RegisterProcedure("dbo.UpdateVendorRelatedContract", (session, args) => UpdateVendorRelated<Contract>(session, c => c.ContractID, (c, v) => c.VendorID = v, args));
        }

        private static IEnumerable<VendorPurchaseListModel> PurchaseRows(XpoSession session, IEnumerable<PurchaseOrder> purchases, int? vendorID)
        {
            return purchases.Select(p => new VendorPurchaseListModel { VendorID = vendorID ?? p.VendorID ?? 0, PurchaseOrderID = p.PurchaseOrderID, PurchaseOrderNo = p.PurchaseOrderNo });
        }

        /// <summary>
        /// The rows related to the object, with the unsaved changes of the related list applied: the added
        /// rows are among them and the removed ones are not.
        /// </summary>
        private static IEnumerable<T> WithChanges<T>(IEnumerable<T> rows, Func<T, int> key, Func<T, int?> owner, int? ownerID, ListChanges<int> changes)
        {
            return rows.Where(r => (ownerID != null && owner(r) == ownerID || changes.Added.Contains(key(r))) && !changes.Removed.Contains(key(r))).ToList();
        }

        /// <summary>
        /// Relates the rows whose IDs the second argument lists to the vendor of the first, and unrelates those that the third lists.
        /// </summary>
        private static object UpdateVendorRelated<T>(XpoSession session, Func<T, int> key, Action<T, int?> setVendor, object[] args)
        {
            int vendorID = (int)args[0];
            foreach (var change in new[] { new { IDs = (string)args[1], VendorID = (int?)vendorID }, new { IDs = (string)args[2], VendorID = (int?)null } })
            {
                var ids = new HashSet<int>(IDsOf(change.IDs));
                foreach (T row in session.Query<T>().Where(r => ids.Contains(key(r))).ToList())
                {
                    setVendor(row, change.VendorID);
                    session.Save(row);
                }
            }
            return null;
        }
    }
}
