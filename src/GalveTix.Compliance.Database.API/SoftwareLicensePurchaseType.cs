using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A way in which licences are purchased.
    /// </summary>
    public class SoftwareLicensePurchaseType : DatabaseObject
    {
        [Key]
        public int SoftwareLicensePurchaseTypeID { get; set; }

        public string SoftwareLicensePurchaseTypeDefaultValue { get; set; }

        public string SoftwareLicensePurchaseTypeResourceName { get; set; }
    }
}
