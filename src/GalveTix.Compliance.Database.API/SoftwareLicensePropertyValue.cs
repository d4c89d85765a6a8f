using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The value of a custom property of a licence.
    /// </summary>
    public class SoftwareLicensePropertyValue : DatabaseObject
    {
        [Key(true)]
        public int SoftwareLicensePropertyValueID { get; set; }

        public int SoftwareLicenseID { get; set; }

        public string PropertyValue { get; set; }

        public int SoftwareLicenseTypePropertyID { get; set; }
    }
}
