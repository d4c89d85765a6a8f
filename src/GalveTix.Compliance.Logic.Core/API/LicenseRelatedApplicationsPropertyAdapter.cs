using GalveTix.Compliance.Database.API;

namespace GalveTix.Compliance.Logic.Core.API
{
    /// <summary>
    /// The applications that a licence covers.
    /// </summary>
    public class LicenseRelatedApplicationsPropertyAdapter
    {
        public SoftwareTitleLicenseInfoCollection RelatedApplications { get; set; }
    }
}
