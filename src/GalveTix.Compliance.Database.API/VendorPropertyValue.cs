using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The value of a vendor's custom property.
    /// </summary>
    public class VendorPropertyValue : DatabaseObject
    {
        [Key(true)]
        public int VendorPropertyValueID { get; set; }

        public int VendorID { get; set; }

        public int VendorPropertyID { get; set; }

        public string PropertyValue { get; set; }
    }
}
