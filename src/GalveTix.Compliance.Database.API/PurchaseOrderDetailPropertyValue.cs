using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The value of a custom property of a purchase order line.
    /// </summary>
    public class PurchaseOrderDetailPropertyValue : DatabaseObject
    {
        [Key(true)]
        public int PurchaseOrderDetailPropertyValueID { get; set; }

        public int PurchaseOrderDetailID { get; set; }

        public int PurchaseOrderDetailPropertyID { get; set; }

        public string PropertyValue { get; set; }
    }
}
