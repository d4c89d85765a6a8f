/*
 * Serves vendor data to the web layer. Searches, history and per-vendor lists are built as queries
 * on the session from the base class, while loading, saving and deleting an editable vendor are
 * handed to the vendor persistence strategy passed to the constructor. The purchase, asset and
 * contract lists for one vendor first point the session at a table function or view for that model
 * type and then query it, so those two steps must run in that order on the same session. Name
 * checks ignore case and leave out the vendor being edited.
 */
using System.Collections.Generic;
using System.Linq;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Core.Persistence;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Logic.Persistence;
using Welrotec.Web.Logic.Services.SystemSettings;
using GalveTix.Compliance.Database.API;

namespace Welrotec.Web.Logic.Services.Vendors
{
    public class VendorService : LogicServiceBase<IVendorService>, IVendorService
    {
        private VendorPersistenceStrategy _vendorPersistence;
        private ISystemSettingsService m_systemSettings;


        /// <summary>
        /// Null arguments are rejected here, so every later call can use the persistence strategy
        /// and settings without checking them.
        /// </summary>
        public VendorService(IComplianceDatabaseLayer databaseLayer, VendorPersistenceStrategy persistence,
                                  ISystemSettingsService systemSettings)
            : base(databaseLayer)
        {
            Ensure.ArgumentNotNull("persistence", persistence);
            Ensure.ArgumentNotNull("system settings", systemSettings);

            _vendorPersistence = persistence;
            m_systemSettings = systemSettings;
        }

        public IEnumerable<PublisherListModel> SearchPublishers(string searchText)
        {
            var query = Session.Query<PublisherListModel>();
            return new SearchQueryable<PublisherListModel>(query, searchText);
        }

        public IEnumerable<SupplierListModel> SearchSuppliers(string searchText)
        {
            var query = Session.Query<SupplierListModel>();
            return new SearchQueryable<SupplierListModel>(query, searchText);
        }

        public IEnumerable<VendorListModel> SearchVendors(string searchText)
        {
            var query = Session.Query<VendorListModel>();
            return new SearchQueryable<VendorListModel>(query, searchText);
        }

        public IEnumerable<ContractVendorListModel> SearchContractVendors(string searchText)
        {
            var query = Session.Query<ContractVendorListModel>();
            return new SearchQueryable<ContractVendorListModel>(query, searchText);
        }

        public IEnumerable<VendorListModel> GetAllVendors()
        {
            IEnumerable<VendorListModel> vendors =  Session.Query<VendorListModel>();
            return vendors;
        }

        public void DeleteVendors(IEnumerable<int> vendorIds)
        {
            // Each ID is deleted on its own through the persistence strategy. An empty sequence
            // deletes nothing, and a null sequence throws when the loop starts.
            foreach (var vendorId in vendorIds)
                _vendorPersistence.Delete(vendorId);
        }

        public VendorEditModel GetEmptyVendorForEdit()
        {
            // Gives a blank edit model for creating a new vendor, built by the persistence
            // strategy rather than by the session.
            VendorEditModel model = _vendorPersistence.LoadEmpty();
            return model;
        }

        public VendorEditModel GetVendorForEdit(int vendorId)
        {
            VendorEditModel model = _vendorPersistence.Load(vendorId);
            return model;
        }
        
        public IEnumerable<VendorHistoryListModel> GetVendorHistory(int? vendorId)
        {
            return Session.GetHistoryModel<VendorHistoryListModel>(h => h.VendorID == vendorId);
        } 

        public IEnumerable<VendorPurchaseListModel> GetVendorPurchases(int? vendorId, ListChanges<int> changes)
        {
            // The vendor ID fills the {0} argument of the table function. The override must come
            // before Query so that Query reads from that function.
            Session.OverrideTableName<VendorPurchaseListModel>("dbo.Grid_PurchaseListModelByVendor({0})", vendorId);            
            IEnumerable<VendorPurchaseListModel> purchases = Session.Query<VendorPurchaseListModel>();
            return purchases;
        }

        public IEnumerable<VendorPurchaseListModel> GetVendorPurchases(int? vendorId)
        {
            Session.OverrideTableName<VendorPurchaseListModel>("dbo.Grid_PurchaseListModel");
            // A null vendorId makes the condition false for every row, so the result is empty
            // rather than every vendor's purchases.
            IEnumerable<VendorPurchaseListModel> purchase = Session.Query<VendorPurchaseListModel>().Where(p => vendorId != null && p.VendorID == vendorId);
            return purchase;
        }

        public IEnumerable<VendorAssetsListModel> GetVendorAssets(int? vendorId, ListChanges<int> changes)
        {
            // The session is set to a table function where {0} takes the vendor ID and @Changes
            // stands for the given changes. This must happen before the query that follows.
            Session.SetChangesTableFunction<VendorAssetsListModel, int>("dbo.Grid_AssetsListModelByVendor({0}, @Changes)", changes, vendorId);
            IEnumerable<VendorAssetsListModel> assets = Session.Query<VendorAssetsListModel>();
            return assets;
        }

        public IEnumerable<VendorContractsListModel> GetVendorContracts(int? vendorId, ListChanges<int> changes)
        {
            Session.SetChangesTableFunction<VendorContractsListModel, int>("dbo.Grid_ContractsListModelByVendor({0}, @Changes)", changes, vendorId);
            IEnumerable<VendorContractsListModel> contracts = Session.Query<VendorContractsListModel>();

            return contracts;
        }

        public void SaveVendor(VendorEditModel vendor)
        {
            _vendorPersistence.Save(vendor);
        }

        public bool IsVendorNameExists(string vendorName, int vendorID)
        {
            // The upper-cased names are compared, and the vendor's own row is skipped by ID. For
            // example, if "Acme" is stored with ID 5, checking "ACME" with ID 5 gives false, while
            // checking it with ID 7 gives true.
            int count = Session.Query<VendorListModel>().Where(x => x.Name.ToUpper() == vendorName.ToUpper() && x.VendorID != vendorID).Count();
            return count == 0 ? false : true;
           
        }
    }
}
