using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// Part of LicenseEditModel_Compliance: compliance section.
    /// </summary>
    public class LicenseEditModel_ComplianceSection
    {
        public string BreachReason { get; set; }

        public StringWithKey<int> ComplianceStatus { get; set; }
    }
}
