using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A status of a purchase order line.
    /// </summary>
    public class PurchaseOrderDetailStatus : DatabaseObject
    {
        [Key]
        public int PurchaseOrderDetailStatusID { get; set; }

        public string ResourceName { get; set; }

        public string DefaultValue { get; set; }
    }
}
