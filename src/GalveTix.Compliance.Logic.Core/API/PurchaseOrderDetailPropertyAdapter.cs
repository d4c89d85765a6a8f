/*
 * Wraps a purchase order line's row so that most of its properties read and write that row
 * directly. The adapter also holds objects that are separate from the row. Prices, groups, people
 * and the drop-down lists stay in this adapter after the constructor builds them. Custom
 * properties are looked up from the two lists passed in: the definition is found by name, then the
 * value by the definition's ID. A few getters reshape row values on read: an unset order date
 * becomes null, as does the quantity of a new line. The subtotal is worked out on each read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Database.API;

namespace GalveTix.Compliance.Logic.Core.API
{
    /// <summary>
    /// The properties of a purchase order line, as the core logic loads and saves them: the line's row, its purchase
    /// order, vendor, publisher, contract, groups and people, the status and type drop-downs, its custom property values
    /// and the changes to its related licences, assets and documents. The line's own properties read and write its row.
    /// </summary>
    public class PurchaseOrderDetailPropertyAdapter : PropertyAdapter
    {
        /// <summary>
        /// Definitions of the line's custom properties, searched by both overrides; the list is
        /// kept as given, not copied.
        /// </summary>
        private readonly IList<PurchaseOrderDetailProperty> m_CustomProperties;
        /// <summary>
        /// Stored custom values, matched to definitions by PurchaseOrderDetailPropertyID.
        /// </summary>
        private readonly IList<PurchaseOrderDetailPropertyValue> m_CustomPropertyValues;

        /// <summary>
        /// Both rows must be non-null. The constructor reads the line row at once, and the
        /// row-backed getters and setters dereference both rows.
        /// </summary>
        public PurchaseOrderDetailPropertyAdapter(PurchaseOrder purchaseOrder, PurchaseOrderDetail purchaseOrderDetail,
            IList<PurchaseOrderDetailProperty> customProperties, IList<PurchaseOrderDetailPropertyValue> customPropertyValues)
            : base(PropertyAdapterEnum.AdapterTypes.PurchaseOrderDetail)
        {
            PurchaseOrder = purchaseOrder;
            PurchaseOrderDetail = purchaseOrderDetail;
            m_CustomProperties = customProperties;
            m_CustomPropertyValues = customPropertyValues;
            AccessAllowed = PropertyAdapterAccess.Read | PropertyAdapterAccess.Write;
            PurchaseOrderDetailStatusCollection = new NameIDInfoI18NCollection();
            PurchaseOrderDetailTypeCollection = new NameIDInfoI18NCollection();
            // Each price is copied from the row's value and rate ID into a new CurrencyValue once,
            // here. These four are auto-properties, so changes made to them through this adapter
            // are not written back to the row by this class.
            UnitPrice = new CurrencyValue(purchaseOrderDetail.UnitPrice, purchaseOrderDetail.UnitPriceRateID);
            SalesTax = new CurrencyValue(purchaseOrderDetail.SalesTax, purchaseOrderDetail.SalesTaxRateID);
            ShippingAndHandling = new CurrencyValue(purchaseOrderDetail.ShippingAndHandling, purchaseOrderDetail.ShippingAndHandlingRateID);
            TotalPrice = new CurrencyValue(purchaseOrderDetail.TotalPrice, purchaseOrderDetail.TotalPriceRateID);
            // The enterprise groups start as GroupEx objects built with 0, and the three people
            // start as empty UserInfo objects.
            Location = new GroupEx(0);
            Department = new GroupEx(0);
            CostCenter = new GroupEx(0);
            Requestor = new UserInfo();
            AuthorizedBy = new UserInfo();
            ProcessedBy = new UserInfo();
            PurchaseOrderDetailPropertyValueCollection = new PurchaseOrderDetailPropertyValueCollection();
        }

        /// <summary>
        /// The line's row.
        /// </summary>
        public PurchaseOrderDetail PurchaseOrderDetail { get; private set; }

        /// <summary>
        /// The row of the line's purchase order.
        /// </summary>
        public PurchaseOrder PurchaseOrder { get; private set; }

        public PropertyAdapterAccess AccessAllowed { get; set; }

        /// <summary>
        /// Unlike most ID properties here it can be set, and doing so changes the row's ID. The
        /// Quantity getter depends on that ID.
        /// </summary>
        public int PurchaseOrderDetailID
        {
            get { return PurchaseOrderDetail.PurchaseOrderDetailID; }
            set { PurchaseOrderDetail.PurchaseOrderDetailID = value; }
        }

        /// <summary>
        /// Read-only, taken from the purchase order row rather than the line.
        /// </summary>
        public int PurchaseOrderID
        {
            get { return PurchaseOrder.PurchaseOrderID; }
        }

        public DateTime? PurchaseOrderDate
        {
            // The row stores an unset date as DateTime.MinValue, and this getter turns that into
            // null.
            get { return PurchaseOrder.PurchaseOrderDate == DateTime.MinValue ? (DateTime?)null : PurchaseOrder.PurchaseOrderDate; }
        }

        /// <summary>
        /// The vendor of the purchase order, where it has one.
        /// </summary>
        public Vendor Vendor { get; set; }

        /// <summary>
        /// The publisher of the software bought, where the line names one.
        /// </summary>
        public Vendor Publisher { get; set; }

        /// <summary>
        /// Not set by the constructor, so it stays null until assigned; the same holds for Vendor,
        /// Publisher, ShippingLocation and MSSelectPool.
        /// </summary>
        public Contract Contract { get; set; }

        public GroupEx ShippingLocation { get; set; }

        public int SequenceNumber
        {
            get { return PurchaseOrderDetail.SequenceNumber; }
            set { PurchaseOrderDetail.SequenceNumber = value; }
        }

        public string ItemDescription
        {
            get { return PurchaseOrderDetail.ItemDescription; }
            set { PurchaseOrderDetail.ItemDescription = value; }
        }

        public string LicensePartNo
        {
            get { return PurchaseOrderDetail.LicensePartNo; }
            set { PurchaseOrderDetail.LicensePartNo = value; }
        }

        public int PurchaseOrderDetailStatusID
        {
            get { return PurchaseOrderDetail.PurchaseOrderDetailStatusID; }
            set { PurchaseOrderDetail.PurchaseOrderDetailStatusID = value; }
        }

        public NameIDInfoI18NCollection PurchaseOrderDetailStatusCollection { get; set; }

        public int PurchaseOrderDetailTypeID
        {
            get { return PurchaseOrderDetail.PurchaseOrderDetailTypeID; }
            set { PurchaseOrderDetail.PurchaseOrderDetailTypeID = value; }
        }

        public NameIDInfoI18NCollection PurchaseOrderDetailTypeCollection { get; set; }

        public bool MaintenanceOrServiceAgreement
        {
            get { return PurchaseOrderDetail.MaintenanceOrServiceAgreement; }
            set { PurchaseOrderDetail.MaintenanceOrServiceAgreement = value; }
        }

        public DateTime? EffectiveDate
        {
            get { return PurchaseOrderDetail.EffectiveDateNullable; }
            set { PurchaseOrderDetail.EffectiveDateNullable = value; }
        }

        public DateTime? ExpiryDate
        {
            get { return PurchaseOrderDetail.ExpiryDateNullable; }
            set { PurchaseOrderDetail.ExpiryDateNullable = value; }
        }

        public int? Quantity
        {
            // Returns null only for an unsaved line (ID 0) whose quantity is 0, so a new line
            // shows an empty quantity. A saved line with ID 5 and quantity 0 returns 0.
            get { return PurchaseOrderDetail.PurchaseOrderDetailID == 0 && PurchaseOrderDetail.Quantity == 0 ? (int?)null : PurchaseOrderDetail.Quantity; }
            // Null is stored as 0, so on a saved line setting null reads back as 0, not null.
            set { PurchaseOrderDetail.Quantity = value.GetValueOrDefault(); }
        }

        public int? QuantityPerUnit
        {
            get { return PurchaseOrderDetail.QuantityPerUnit; }
            set { PurchaseOrderDetail.QuantityPerUnit = value; }
        }

        public CurrencyValue UnitPrice { get; set; }

        /// <summary>
        /// The unit price times the quantity.
        /// </summary>
        public CurrencyValue UnitPriceSubTotal
        {
            // Worked out on each read and never stored. With unit price 20 and quantity 3 the
            // subtotal is 60. A new line with quantity 0 reads its Quantity as null, so the
            // subtotal uses 1 and gives 20. It keeps UnitPrice's rate ID.
            get { return new CurrencyValue(UnitPrice.Value * (Quantity ?? 1), UnitPrice.CurrencyRateID); }
        }

        public CurrencyValue SalesTax { get; set; }

        public CurrencyValue ShippingAndHandling { get; set; }

        public CurrencyValue TotalPrice { get; set; }

        public bool AutoCalculateCostTotal { get; set; }

        public DateTime? ShippingDate
        {
            get { return PurchaseOrderDetail.ShippingDate; }
            set { PurchaseOrderDetail.ShippingDate = value; }
        }

        public string InvoiceNo
        {
            get { return PurchaseOrderDetail.InvoiceNo; }
            set { PurchaseOrderDetail.InvoiceNo = value; }
        }

        public DateTime? InvoiceDate
        {
            get { return PurchaseOrderDetail.InvoiceDateNullable; }
            set { PurchaseOrderDetail.InvoiceDateNullable = value; }
        }

        public NameIDInfoI18N MSSelectPool { get; set; }

        public int? MSSelectPoints
        {
            get { return PurchaseOrderDetail.MSSelectPoints; }
            set { PurchaseOrderDetail.MSSelectPoints = value; }
        }

        public string Comments
        {
            get { return PurchaseOrderDetail.Comments; }
            set { PurchaseOrderDetail.Comments = value; }
        }

        public GroupEx Location { get; set; }

        public GroupEx Department { get; set; }

        public GroupEx CostCenter { get; set; }

        public string RequestNo
        {
            get { return PurchaseOrderDetail.RequestNo; }
            set { PurchaseOrderDetail.RequestNo = value; }
        }

        public DateTime? RequestDate
        {
            get { return PurchaseOrderDetail.RequestDate; }
            set { PurchaseOrderDetail.RequestDate = value; }
        }

        public UserInfo Requestor { get; set; }

        public UserInfo AuthorizedBy { get; set; }

        public UserInfo ProcessedBy { get; set; }

        public bool InheritPOContractID { get; set; }

        public bool InheritPOShippingDetails { get; set; }

        public bool InheritPOInvoiceDetails { get; set; }

        public bool InheritPOProcessDetails { get; set; }

        public bool InheritPOEnterpriseGroups { get; set; }

        /// <summary>
        /// The four audit fields are read-only here; only the row holds them.
        /// </summary>
        public string CreationUser
        {
            get { return PurchaseOrderDetail.CreationUser; }
        }

        public DateTime? CreationDate
        {
            get { return PurchaseOrderDetail.CreationDate; }
        }

        public string UpdatedUser
        {
            get { return PurchaseOrderDetail.UpdatedUser; }
        }

        public DateTime? UpdatedDate
        {
            get { return PurchaseOrderDetail.UpdatedDate; }
        }

        /// <summary>
        /// The changes to the licences linked to the line that a save writes; null for none.
        /// </summary>
        public PODetailLicenseTransactionInfoCollection RelatedLicenses { get; set; }

        /// <summary>
        /// The changes to the assets linked to the line that a save writes; null for none.
        /// </summary>
        public AssetInfoCollection RelatedAssetsFromChild { get; set; }

        /// <summary>
        /// The documents of the purchase order that a save writes; null for none.
        /// </summary>
        public DocumentInfoCollection RelatedDocuments { get; set; }

        /// <summary>
        /// The custom property values that a save writes.
        /// </summary>
        public PurchaseOrderDetailPropertyValueCollection PurchaseOrderDetailPropertyValueCollection { get; set; }

        public override IDictionary<string, string> GetCustomProperties()
        {
            // Maps each property name to its display name, falling back to the name where the
            // display name is null. An empty list gives null rather than an empty dictionary.
            // Duplicate or null names make ToDictionary throw.
            return m_CustomProperties.Any() ? m_CustomProperties.ToDictionary(p => p.PropertyName, p => p.DisplayName ?? p.PropertyName) : null;
        }

        public override object GetPropertyValue(string propertyName)
        {
            // Case-sensitive ordinal match, taking the first definition with the name.
            PurchaseOrderDetailProperty property = m_CustomProperties.FirstOrDefault(p => p.PropertyName == propertyName);
            // Looks for the value by the definition's ID, taking the first match, and skips the
            // search when no definition matched.
            PurchaseOrderDetailPropertyValue value = property == null ? null : m_CustomPropertyValues.FirstOrDefault(v => v.PurchaseOrderDetailPropertyID == property.PurchaseOrderDetailPropertyID);
            // Null both for an unknown name and for a definition with no stored value.
            return value == null ? null : value.PropertyValue;
        }
    }
}
