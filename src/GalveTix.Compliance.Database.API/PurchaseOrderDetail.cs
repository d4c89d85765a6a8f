/*
 * Maps a purchase order line: what it buys, its prices and taxes each with a rate ID, its dates,
 * its Microsoft Select pool and points, where it sits in the organisation, and its audit fields.
 * Several optional columns come in pairs: a ...Nullable property holds the value, and a non-null
 * wrapper reads it through GetValueOrDefault and writes it back. A wrapper over an empty column
 * reads 0 or DateTime.MinValue, so code that must tell empty from zero reads the Nullable
 * property.
 */
using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A line of a purchase order, with the dates of the maintenance or service agreement it buys.
    /// </summary>
    public class PurchaseOrderDetail : DatabaseObject
    {
        [Key(true)]
        public int PurchaseOrderDetailID { get; set; }

        public int PurchaseOrderID { get; set; }

        public int SequenceNumber { get; set; }

        public int PurchaseOrderDetailTypeID { get; set; }

        public int PurchaseOrderDetailStatusID { get; set; }

        public string ItemDescription { get; set; }

        /// <summary>
        /// The SKU (part number) bought.
        /// </summary>
        public string LicensePartNo { get; set; }

        /// <summary>
        /// The nullable SKU ID; the SoftwareSkuID wrapper below reads and writes it.
        /// </summary>
        public int? SoftwareSkuIDNullable { get; set; }

        /// <summary>
        /// Any set through the wrapper stores a value, so the column can only be cleared by setting
        /// SoftwareSkuIDNullable to null.
        /// </summary>
        public int SoftwareSkuID
        {
            get { return SoftwareSkuIDNullable.GetValueOrDefault(); }
            set { SoftwareSkuIDNullable = value; }
        }

        public int Quantity { get; set; }

        /// <summary>
        /// QuantityPerUnit is nullable while Quantity is not, so a line always has a quantity but
        /// may have no units.
        /// </summary>
        public int? QuantityPerUnit { get; set; }

        /// <summary>
        /// Marks a line that buys maintenance or a service agreement; EffectiveDate and ExpiryDate
        /// hold that agreement's dates.
        /// </summary>
        public bool MaintenanceOrServiceAgreement { get; set; }

        /// <summary>
        /// Whether the purchase is left out of processing until it is moved back to pending.
        /// </summary>
        public bool Deferred { get; set; }

        public int? ContractIDNullable { get; set; }

        public int ContractID
        {
            get { return ContractIDNullable.GetValueOrDefault(); }
            set { ContractIDNullable = value; }
        }

        public int? PublisherIDNullable { get; set; }

        public int PublisherID
        {
            get { return PublisherIDNullable.GetValueOrDefault(); }
            set { PublisherIDNullable = value; }
        }

        public DateTime? EffectiveDateNullable { get; set; }

        /// <summary>
        /// Reads DateTime.MinValue when no date is set, so compare with EffectiveDateNullable to
        /// tell a missing date from a real one.
        /// </summary>
        public DateTime EffectiveDate
        {
            get { return EffectiveDateNullable.GetValueOrDefault(); }
            set { EffectiveDateNullable = value; }
        }

        public DateTime? ExpiryDateNullable { get; set; }

        public DateTime ExpiryDate
        {
            get { return ExpiryDateNullable.GetValueOrDefault(); }
            set { ExpiryDateNullable = value; }
        }

        /// <summary>
        /// Each price, tax or charge has a separate nullable rate ID, and nothing here keeps a
        /// price and its rate set together.
        /// </summary>
        public decimal? UnitPrice { get; set; }

        public int? UnitPriceRateID { get; set; }

        public decimal? SalesTax { get; set; }

        public int? SalesTaxRateID { get; set; }

        public decimal? ShippingAndHandling { get; set; }

        public int? ShippingAndHandlingRateID { get; set; }

        public decimal? TotalPrice { get; set; }

        public int? TotalPriceRateID { get; set; }

        public DateTime? ShippingDate { get; set; }

        public string ShippingLocationID { get; set; }

        public string InvoiceNo { get; set; }

        public DateTime? InvoiceDateNullable { get; set; }

        public DateTime InvoiceDate
        {
            get { return InvoiceDateNullable.GetValueOrDefault(); }
            set { InvoiceDateNullable = value; }
        }

        /// <summary>
        /// The pool and the points are separate nullable columns and are set one apart from the
        /// other.
        /// </summary>
        public int? MSSelectPoolID { get; set; }

        public int? MSSelectPoints { get; set; }

        public string Comments { get; set; }

        public int? LocationID { get; set; }

        public int? BusinessUnitID { get; set; }

        public int? CostCenterID { get; set; }

        public string RequestNo { get; set; }

        public DateTime? RequestDate { get; set; }

        /// <summary>
        /// The requester, authoriser and processor IDs have no non-null wrappers, unlike
        /// SoftwareSkuID.
        /// </summary>
        public int? RequestedByIDNullable { get; set; }

        public int? AuthorizedByIDNullable { get; set; }

        public int? ProcessedByIDNullable { get; set; }

        public string CreationUser { get; set; }

        public DateTime? CreationDate { get; set; }

        public string UpdatedUser { get; set; }

        public DateTime? UpdatedDate { get; set; }
    }
}
