using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Data.ViewModels
{
    public class ContractEditModel : EditModelBase
    {
        public ContractEditModel()
        {
            Assets = new ListChanges<int>();
            Contract3rdPartyVendors = new ListChanges<int>();
            DocumentChanges = new ListChanges<int, DocumentModel>();
            Licenses = new ListChanges<int>();
            PaymentSchedules = new ListChanges<int>();
            Purchases = new ListChanges<int>();
            Responsibilities = new ListChanges<int, ContractResponsibilitesEditModel>();
            TermsConditions = new ListChanges<int, TermsConditionEditModel>();
            Vendors = new ListChanges<int>();
        }

        /// <summary>
        /// A model for editing the contracts with the keys together.
        /// </summary>
        public ContractEditModel(int[] keys)
            : this()
        {
            Ids = keys;
        }

        [Key]
        public int ContractId { get; set; }

        public int[] Ids { get; set; }

        /// <summary>
        /// Whether the model edits several contracts together; it follows the keys, so that a consolidation of the
        /// contracts' models leaves it as it is.
        /// </summary>
        public bool IsMultiEdit
        {
            get { return Ids != null && Ids.Length > 1; }
        }

        public bool IsReadOnly { get; set; }

        public List<NotificationModel> Notifications { get; set; } = new List<NotificationModel>();

        /// <summary>
        /// The parts of the contract (such as "Licenses", "Assets", "PurchaseProgram") that the edit page shows for
        /// the contract's type; null where it shows all.
        /// </summary>
        public IList<string> AvailableTags { get; set; }

        /// <summary>
        /// The contract types whose custom properties the model shows, where the custom property wizard lays them out.
        /// </summary>
        public int[] SelectedContractTypeIDsForCPW { get; set; }

        /// <summary>
        /// The tab "General" of the edit page: the properties below, up to the next tab, are shown on it.
        /// </summary>
        [Display(Name = "General")]
        public LayoutTab Identification { get; set; }

        public StringWithKey<int> ContractType { get; set; }

        public string ContractNo { get; set; }

        public string Description { get; set; }

        public StringWithKey<int> Status { get; set; }

        public ContractEditModel_General General { get; set; } = new ContractEditModel_General();

        public StringWithKey<int> PurchaseProgram { get; set; }

        public int? InitialPlatformQuantity { get; set; }

        public int? SystemsLevel { get; set; }

        public int? ServersLevel { get; set; }

        public int? ApplicationLevel { get; set; }

        public string ReplacedContractBy { get; set; }

        public string Comments { get; set; }

        public string CategoryGroupExID { get; set; }

        public string CategoryPath { get; set; }

        /// <summary>
        /// The tab "Terms" of the edit page: the properties below, up to the next tab, are shown on it.
        /// </summary>
        [Display(Name = "Terms")]
        public LayoutTab Terms { get; set; }

        public bool NeverExpires { get; set; }

        /// <summary>
        /// Whether the contract is evergreen: it runs on without an expiry date.
        /// </summary>
        public bool Evergreen { get; set; }

        public DateTime? StartDate { get; set; }

        public DateTime? NextRenewalDate { get; set; }

        public DateTime? ExpiryDate { get; set; }

        public DateTime? ReviewDate { get; set; }

        public DateTime? LastRenewedDate { get; set; }

        public ListChanges<int, TermsConditionEditModel> TermsConditions { get; set; }

        public ContractEditModel_UseRights UseRights { get; set; } = new ContractEditModel_UseRights();

        /// <summary>
        /// The tab "Financials" of the edit page: the properties below, up to the next tab, are shown on it.
        /// </summary>
        [Display(Name = "Financials")]
        public LayoutTab Financials { get; set; }

        public CurrencyModel GlobalAmount { get; set; } = new CurrencyModel();

        public CurrencyModel MonthlyAmount { get; set; } = new CurrencyModel();

        public ListChanges<int> PaymentSchedules { get; set; }

        /// <summary>
        /// The tab "Vendors" of the edit page: the properties below, up to the next tab, are shown on it.
        /// </summary>
        [Display(Name = "Vendors")]
        public LayoutTab VendorsTab { get; set; }

        /// <summary>
        /// The additional vendors of the contract.
        /// </summary>
        public ListChanges<int> Vendors { get; set; }

        public ListChanges<int> Contract3rdPartyVendors { get; set; }

        /// <summary>
        /// The tab "Assets" of the edit page: the properties below, up to the next tab, are shown on it.
        /// </summary>
        [Display(Name = "Assets")]
        public LayoutTab AssetsTab { get; set; }

        public ListChanges<int> Assets { get; set; }

        /// <summary>
        /// The tab "Licenses" of the edit page: the properties below, up to the next tab, are shown on it.
        /// </summary>
        [Display(Name = "Licenses")]
        public LayoutTab LicensesTab { get; set; }

        public ListChanges<int> Licenses { get; set; }

        /// <summary>
        /// The tab "Purchases" of the edit page: the properties below, up to the next tab, are shown on it.
        /// </summary>
        [Display(Name = "Purchases")]
        public LayoutTab PurchasesTab { get; set; }

        public ListChanges<int> Purchases { get; set; }

        /// <summary>
        /// The tab "Ownership" of the edit page: the properties below, up to the next tab, are shown on it.
        /// </summary>
        [Display(Name = "Ownership")]
        public LayoutTab OwnershipTab { get; set; }

        public ContractEditModel_Ownership Ownership { get; set; } = new ContractEditModel_Ownership();

        public ListChanges<int, ContractResponsibilitesEditModel> Responsibilities { get; set; }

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

        /// <summary>
        /// Whether the edit page shows the part of the contract.
        /// </summary>
        public bool IsTagAvailable(string tag)
        {
            return AvailableTags == null || AvailableTags.Contains(tag);
        }

        /// <summary>
        /// Shows a contract that never expires as evergreen.
        /// </summary>
        public void SetEvergreen()
        {
            Evergreen = NeverExpires;
        }

        /// <summary>
        /// Whether the contract never expires, as the edit set it either way.
        /// </summary>
        public bool GetNeverExpires()
        {
            return HasPropertyChanged("Evergreen") ? Evergreen : NeverExpires;
        }
    }
}
