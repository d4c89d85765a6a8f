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

        public DateTime? PurchaseOrderDate { get; set; }
    }
}
