using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A reason for which a licence exempts a computer or user from its consumption.
    /// </summary>
    public class SoftwareLicenseExemptionReasonInfo : DatabaseObject
    {
        public string ExemptionReason { get; set; }

        [Key]
        public int SoftwareLicenseExemptionReasonID { get; set; }
    }
}
