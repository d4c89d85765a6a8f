using DevExpress.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A custom property that the tenant defined for vendors.
    /// </summary>
    public class VendorProperty : CustomPropertyWithoutSubtypes
    {
        public VendorProperty()
            : base("vendors")
        {
        }

        [Key(true)]
        public int VendorPropertyID { get; set; }

        public string DisplayName { get; set; }

        protected override int PropertyID
        {
            get { return VendorPropertyID; }
        }
    }
}
