using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A purchase order.
    /// </summary>
    public class PurchaseOrder : DatabaseObject
    {
        [Key(true)]
        public int PurchaseOrderID { get; set; }

        public string PurchaseOrderNo { get; set; }

        public int? VendorID { get; set; }

        /// <summary>
        /// The vendor, as the product's generated row class names it.
        /// </summary>
        public int? VendorIDNullable
        {
            get { return VendorID; }
            set { VendorID = value; }
        }

        public DateTime PurchaseOrderDate { get; set; }

        public string CreationUser { get; set; }

        public DateTime? CreationDate { get; set; }
    }
}
