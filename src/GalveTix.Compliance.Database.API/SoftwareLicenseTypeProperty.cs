using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A property that licences of one type have.
    /// </summary>
    public class SoftwareLicenseTypeProperty : DatabaseObject
    {
        [Key]
        public int SoftwareLicenseTypePropertyID { get; set; }

        public int SoftwareLicenseTypeID { get; set; }

        public string PropertyName { get; set; }
    }
}
