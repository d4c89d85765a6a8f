using System;
using System.ComponentModel.DataAnnotations;
using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// The edit model of a hardware asset, or of several assets edited together.
    /// </summary>
    public class AssetsEditModel : EditModelBase
    {
        public AssetsEditModel()
        {
            AssociatedContracts = new ListChanges<string, ContractPaymentTreeListModel>();
            AssociatedPurchases = new ListChanges<int>();
            DocumentChanges = new ListChanges<int, DocumentModel>();
            SubAssets = new ListChanges<int>();
        }

        /// <summary>
        /// A model for editing the assets with the keys together.
        /// </summary>
        public AssetsEditModel(int[] keys)
            : this()
        {
            Ids = keys;
        }

        /// <summary>
        /// The asset types whose custom properties the model shows, where the custom property wizard lays them out.
        /// </summary>
        public int[] SelectedAssetTypeIDsForCPW { get; set; }

        public int[] Ids { get; set; }

        /// <summary>
        /// Whether the model edits several assets together: it follows from the keys, so that neither consolidating
        /// the assets' models nor merging the edit with a stored asset's model changes it.
        /// </summary>
        public bool IsMultiEdit
        {
            get { return Ids != null && Ids.Length > 1; }
        }

        public bool IsReadOnly { get; set; }

        /// <summary>
        /// The names of the properties that the edit changed, as the client sends them.
        /// </summary>
        public string[] ModifiedProperties { get; set; }

        [Key]
        public int AssetId { get; set; }

        /// <summary>
        /// The tab "General" of the edit page: the properties below, up to the next tab, are shown on it.
        /// </summary>
        [Display(Name = "General")]
        public LayoutTab General { get; set; }

        public int AssetTypeId { get; set; }

        public string Asset_tag { get; set; }

        public string Name { get; set; }

        public string SerialNumber { get; set; }

        public string Manufacturer { get; set; }

        public string AssetModel { get; set; }

        public string PartNumber { get; set; }

        public string Note { get; set; }

        public int Status { get; set; }

        public int? MasterAssetId { get; set; }

        public string MasterAssetName { get; set; }

        public ListChanges<int> SubAssets { get; set; }

        public string CategoryGroupExID { get; set; }

        public string CategoryPath { get; set; }

        public AssetsEditModel_EnterpriseGroups EnterpriseGroups { get; set; } = new AssetsEditModel_EnterpriseGroups();

        /// <summary>
        /// The tab "Hardware" of the edit page: the properties below, up to the next tab, are shown on it.
        /// </summary>
        [Display(Name = "Hardware")]
        public LayoutTab Hardware { get; set; }

        public int? LinkedComputerId { get; set; }

        public string LinkedComputer { get; set; }

        public int ComplianceComputerTypeID { get; set; }

        public DateTime? Electronic { get; set; }

        public string Electronic_Created_By { get; set; }

        public DateTime? Physical { get; set; }

        public string Physical_Created_By { get; set; }

        public DateTime? Installed { get; set; }

        public string OperatingSystem { get; set; }

        public string ServicePack { get; set; }

        public int? Processors { get; set; }

        public int? Cores { get; set; }

        public int? Threads { get; set; }

        public int? Sockets { get; set; }

        public int? PartialNoOfProcessors { get; set; }

        public string ProcessorType { get; set; }

        public int? ClockSpeed { get; set; }

        public double? RAM { get; set; }

        public double? Disk { get; set; }

        public int? HardDrives { get; set; }

        public int? DisplayAdapters { get; set; }

        public int? NetworkCards { get; set; }

        public string InventoryChassisType { get; set; }

        public int? AssignedChassisType { get; set; }

        public string Calculated { get; set; }

        public string LastLoggedOn { get; set; }

        /// <summary>
        /// The tab "Acquisition" of the edit page: the properties below, up to the next tab, are shown on it.
        /// </summary>
        [Display(Name = "Acquisition")]
        public LayoutTab Acquisition { get; set; }

        public StringWithKey<int> AcquisitionMode { get; set; }

        public DateTime? DeliveryDate { get; set; }

        public StringWithKey<int> Warranty { get; set; }

        public DateTime? EndOfWarranty { get; set; }

        public AssetsEditModel_Depreciation Depreciation { get; set; } = new AssetsEditModel_Depreciation();

        public CurrencyModel Amount { get; set; } = new CurrencyModel();

        public StringWithKey<int> Frequency { get; set; }

        public AssetsEditModel_LeaseInformation LeaseInformation { get; set; } = new AssetsEditModel_LeaseInformation();

        public AssetsEditModel_Retirement Retirement { get; set; } = new AssetsEditModel_Retirement();

        /// <summary>
        /// The tab "Contracts" of the edit page: the properties below, up to the next tab, are shown on it.
        /// </summary>
        [Display(Name = "Contracts")]
        public LayoutTab Contracts { get; set; }

        public ListChanges<string, ContractPaymentTreeListModel> AssociatedContracts { get; set; }

        /// <summary>
        /// The tab "Purchases" of the edit page: the properties below, up to the next tab, are shown on it.
        /// </summary>
        [Display(Name = "Purchases")]
        public LayoutTab Purchases { get; set; }

        public ListChanges<int> AssociatedPurchases { get; set; }

        /// <summary>
        /// The tab "Documents" of the edit page: the properties below, up to the next tab, are shown on it.
        /// </summary>
        [Display(Name = "Documents")]
        public LayoutTab Documents { get; set; }

        public ListChanges<int, DocumentModel> DocumentChanges { get; set; }

        /// <summary>
        /// The tab "History" of the edit page: the properties below, up to the next tab, are shown on it.
        /// </summary>
        [Display(Name = "History")]
        public LayoutTab History { get; set; }

        public string CreatedBy { get; set; }

        public DateTime? CreationDate { get; set; }

        public string LastUpdatedBy { get; set; }

        public DateTime? LastUpdatedDate { get; set; }
    }
}
