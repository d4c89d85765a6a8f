using Welrotec.Web.Data.ViewModels.Applications;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// Whether an application is a suite, a suite member or neither, as its edit form shows it.
    /// </summary>
    public class ApplicationEditModel_SuiteDetails
    {
        public ApplicationSuiteEvidenceType SuiteEvidenceType { get; set; }

        public int? MinimumInstallations { get; set; }

        public int? CurrentARLValue { get; set; }

        public bool IsSuiteTypeLocked { get; set; }
    }
}
