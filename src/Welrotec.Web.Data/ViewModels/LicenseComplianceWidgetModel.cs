namespace Welrotec.Web.Data.ViewModels
{
    public class LicenseComplianceWidgetModel
    {
        /// <summary>
        /// The licences.
        /// </summary>
        public int Licenses { get; set; }

        /// <summary>
        /// The licences consumed beyond their entitlements.
        /// </summary>
        public int InBreach { get; set; }

        /// <summary>
        /// The licences within their entitlements.
        /// </summary>
        public int Compliant { get; set; }
    }
}
