using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels.Purchases;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A purchase (a line of a purchase order) on its edit page, with the changes to its related licences, assets and documents.
    /// </summary>
    public class PurchaseEditModel : EditModelBase
    {
        public PurchaseEditModel()
        {
            PurchaseOrder = new PurchaseOrderEditModel();
            SKUDetails = new PurchaseSKUDetailsModel();
            CostDetails = new PurchaseEditModel_CostDetails();
            Ownership = new PurchaseEditModel_Ownership();
            ItemStatus = new StringWithKey<int>(0, string.Empty);
            Type = new StringWithKey<int>(0, string.Empty);
            Licenses = new ListChanges<string, PurchaseLicenseEditModel>();
            Assets = new ListChanges<int>();
            DocumentChanges = new ListChanges<int, DocumentModel>();
        }

        [Key]
        public int PurchaseOrderDetailID { get; set; }

        public bool IsReadOnly { get; set; }

        public List<NotificationModel> Notifications { get; set; }

        /// <summary>
        /// The tab "General" of the edit page: the properties below, up to the next tab, are shown on it.
        /// </summary>
        [Display(Name = "General")]
        public LayoutTab General { get; set; }

        public PurchaseOrderEditModel PurchaseOrder { get; set; }

        public int SequenceNumber { get; set; }

        public string Description { get; set; }

        public PurchaseSKUDetailsModel SKUDetails { get; set; }

        public StringWithKey<int> ItemStatus { get; set; }

        public StringWithKey<int> Type { get; set; }

        public int? PublisherID { get; set; }

        public string Publisher { get; set; }

        public int? QuantityPerUnit { get; set; }

        public int? PurchaseQuantity { get; set; }

        public int? ProductPool { get; set; }

        public int? ProductPoints { get; set; }

        public string Comments { get; set; }

        /// <summary>
        /// The tab "Agreement" of the edit page: the properties below, up to the next tab, are shown on it.
        /// </summary>
        [Display(Name = "Agreement")]
        public LayoutTab Agreement { get; set; }

        public int? ContractID { get; set; }

        public string ContractNo { get; set; }

        public string ContractName { get; set; }

        public bool MaintenanceOrServiceAgreement { get; set; }

        public DateTime? SubscriptionAgreementDate { get; set; }

        public DateTime? SubscriptionExpiryDate { get; set; }

        public DateTime? AgreementDate { get; set; }

        public DateTime? ExpiryDate { get; set; }

        /// <summary>
        /// The tab "Financials" of the edit page: the properties below, up to the next tab, are shown on it.
        /// </summary>
        [Display(Name = "Financials")]
        public LayoutTab Financials { get; set; }

        public PurchaseEditModel_CostDetails CostDetails { get; set; }

        public string InvoiceNumber { get; set; }

        public DateTime? InvoiceDate { get; set; }

        /// <summary>
        /// The tab "Shipping" of the edit page: the properties below, up to the next tab, are shown on it.
        /// </summary>
        [Display(Name = "Shipping")]
        public LayoutTab Shipping { get; set; }

        public DateTime? ShippingDate { get; set; }

        public string ShippingLocationID { get; set; }

        public string ShippingLocation { get; set; }

        /// <summary>
        /// The tab "Licenses" of the edit page: the properties below, up to the next tab, are shown on it.
        /// </summary>
        [Display(Name = "Licenses")]
        public LayoutTab LicensesTab { get; set; }

        /// <summary>
        /// The licences that the edit linked to the purchase, changed or unlinked.
        /// </summary>
        public ListChanges<string, PurchaseLicenseEditModel> Licenses { get; set; }

        /// <summary>
        /// The tab "Assets" of the edit page: the properties below, up to the next tab, are shown on it.
        /// </summary>
        [Display(Name = "Assets")]
        public LayoutTab AssetsTab { get; set; }

        /// <summary>
        /// The assets that the edit linked to the purchase or unlinked.
        /// </summary>
        public ListChanges<int> Assets { get; set; }

        /// <summary>
        /// The tab "Ownership" of the edit page: the properties below, up to the next tab, are shown on it.
        /// </summary>
        [Display(Name = "Ownership")]
        public LayoutTab OwnershipTab { get; set; }

        public PurchaseEditModel_Ownership Ownership { get; set; }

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
