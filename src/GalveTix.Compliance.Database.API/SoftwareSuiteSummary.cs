
namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The member applications that are evidence of a suite, and how many of them make an installation of it.
    /// </summary>
    public class SoftwareSuiteSummary
    {
        public int? MinNumberApps { get; set; }

        public int? MinNumberAppsDefault { get; set; }

        public SoftwareSuiteAppEvidenceInfoCollection SoftwareSuiteAppEvidences { get; set; }
    }
}
