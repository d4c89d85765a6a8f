using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// The compliance status of the licence.
    /// </summary>
    public class LicenseEditModel_ComplianceSection
    {
        public string BreachReason { get; set; }

        public StringWithKey<int> ComplianceStatus { get; set; }
    }
}
