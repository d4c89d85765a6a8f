using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The use rights of a licence.
    /// </summary>
    public class SoftwareLicenseUseRight : DatabaseObject
    {
        [Key]
        public int SoftwareLicenseUseRightID { get; set; }
    }
}
