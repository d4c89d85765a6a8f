/*
 * Flattens one template search row into text, flags and keys; it takes EvidenceCapability from the
 * Applications namespace, which the using above brings in.
 */
using Welrotec.Web.Data.ViewModels.Applications;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// An application of the application library (a template), as the template search shows it.
    /// </summary>
    public class ApplicationTemplateSearchModel
    {
        public string ApplicationSearchModelKey { get; set; }

        public int SoftwareTitleID { get; set; }

        public int TemplateApplicationID { get; set; }

        public string Name { get; set; }

        public string Publisher { get; set; }

        public string Product { get; set; }

        public string Version { get; set; }

        public string Edition { get; set; }

        /// <summary>
        /// Nullable, like HasInstalls, so a row can leave either unset rather than true or false.
        /// </summary>
        public bool? Licensed { get; set; }

        public bool? HasInstalls { get; set; }

        public string Classification { get; set; }

        public string Category { get; set; }

        public string WelrotecID { get; set; }

        public bool IsLocked { get; set; }

        public bool Suite { get; set; }

        public int Usage { get; set; }

        public string Status { get; set; }

        public CustomSource Source { get; set; }

        /// <summary>
        /// FullDetection is 3, which equals InstallOnly (1) plus AccessOnly (2); None is 0.
        /// </summary>
        public EvidenceCapability EvidenceCapability { get; set; }
    }
}
