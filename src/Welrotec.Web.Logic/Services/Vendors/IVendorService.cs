/*
 * Declares vendor management: text searches for suppliers, publishers, vendors and contract
 * vendors, plus listing and deleting. It also provides edit models, history, related purchases,
 * assets and contracts, saving, and a name check.
 */
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using System.Collections.Generic;
using System.Web;

namespace Welrotec.Web.Logic.Services.Vendors
{
    public interface IVendorService : ILogicService
    {
        IEnumerable<SupplierListModel> SearchSuppliers(string searchText);

        IEnumerable<PublisherListModel> SearchPublishers(string searchText);

        IEnumerable<VendorListModel> SearchVendors(string searchText);

        IEnumerable<VendorListModel> GetAllVendors();

        void DeleteVendors(IEnumerable<int> vendorIds);

        VendorEditModel GetEmptyVendorForEdit();

        /// <summary>
        /// Takes a plain int key, whereas the history and related-data lookups accept a nullable
        /// vendorId.
        /// </summary>
        VendorEditModel GetVendorForEdit(int key);

        IEnumerable<VendorHistoryListModel> GetVendorHistory(int? vendorId);

        /// <summary>
        /// Takes a ListChanges&lt;int&gt; together with the vendor ID, while the overload below
        /// takes only a nullable ID.
        /// </summary>
        IEnumerable<VendorPurchaseListModel> GetVendorPurchases(int? vendorId, ListChanges<int> changes);

        IEnumerable<VendorPurchaseListModel> GetVendorPurchases(int? id);

        IEnumerable<VendorAssetsListModel> GetVendorAssets(int? vendorId, ListChanges<int> changes);

        IEnumerable<VendorContractsListModel> GetVendorContracts(int? vendorId, ListChanges<int> changes);

        void SaveVendor(VendorEditModel vendor);

        IEnumerable<ContractVendorListModel> SearchContractVendors(string searchText);

        bool IsVendorNameExists(string vendorName, int vendorID);
    }
}
