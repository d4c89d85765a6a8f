using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A custom property that the tenant defined for vendors.
    /// </summary>
    public class VendorProperty : DatabaseObject
    {
        [Key(true)]
        public int VendorPropertyID { get; set; }

        public string PropertyName { get; set; }

        public string DisplayName { get; set; }
    }
}
