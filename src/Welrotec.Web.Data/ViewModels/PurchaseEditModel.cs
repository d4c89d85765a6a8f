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

        public PurchaseOrderEditModel PurchaseOrder { get; set; }

        public int SequenceNumber { get; set; }

        public string Description { get; set; }

        public PurchaseSKUDetailsModel SKUDetails { get; set; }

        public StringWithKey<int> ItemStatus { get; set; }

        public StringWithKey<int> Type { get; set; }

        public int? ContractID { get; set; }

        public string ContractNo { get; set; }

        public string ContractName { get; set; }

        public bool MaintenanceOrServiceAgreement { get; set; }

        public DateTime? SubscriptionAgreementDate { get; set; }

        public DateTime? SubscriptionExpiryDate { get; set; }

        public DateTime? AgreementDate { get; set; }

        public DateTime? ExpiryDate { get; set; }

        public PurchaseEditModel_CostDetails CostDetails { get; set; }

        public int? PublisherID { get; set; }

        public string Publisher { get; set; }

        public DateTime? ShippingDate { get; set; }

        public string ShippingLocationID { get; set; }

        public string ShippingLocation { get; set; }

        public int? QuantityPerUnit { get; set; }

        public string InvoiceNumber { get; set; }

        public DateTime? InvoiceDate { get; set; }

        public int? PurchaseQuantity { get; set; }

        public int? ProductPool { get; set; }

        public int? ProductPoints { get; set; }

        public string Comments { get; set; }

        public PurchaseEditModel_Ownership Ownership { get; set; }

        public string LastUpdatedBy { get; set; }

        public DateTime? LastUpdatedDate { get; set; }

        public string CreatedBy { get; set; }

        public DateTime? CreationDate { get; set; }

        /// <summary>
        /// The licences that the edit linked to the purchase, changed or unlinked.
        /// </summary>
        public ListChanges<string, PurchaseLicenseEditModel> Licenses { get; set; }

        /// <summary>
        /// The assets that the edit linked to the purchase or unlinked.
        /// </summary>
        public ListChanges<int> Assets { get; set; }

        public ListChanges<int, DocumentModel> DocumentChanges { get; set; }

        public List<NotificationModel> Notifications { get; set; }
    }
}
