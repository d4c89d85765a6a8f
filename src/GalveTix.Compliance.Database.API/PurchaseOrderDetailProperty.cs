using DevExpress.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A custom property that the tenant defined for purchase order lines.
    /// </summary>
    public class PurchaseOrderDetailProperty : CustomPropertyWithoutSubtypes
    {
        public PurchaseOrderDetailProperty()
            : base("purchase order lines")
        {
        }

        [Key(true)]
        public int PurchaseOrderDetailPropertyID { get; set; }

        protected override int PropertyID
        {
            get { return PurchaseOrderDetailPropertyID; }
        }

        public string DisplayName { get; set; }
    }
}
