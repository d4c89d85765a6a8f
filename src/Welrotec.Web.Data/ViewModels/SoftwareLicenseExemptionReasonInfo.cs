namespace Welrotec.Web.Data.ViewModels
{
    public class SoftwareLicenseExemptionReasonInfo
    {
        public string ExemptionReason { get; set; }

        public int SoftwareLicenseExemptionReasonID { get; set; }
    }
}
