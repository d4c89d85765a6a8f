namespace GalveTix.Compliance.Logic.Core.API.InfosAndCollections
{
    /// <summary>
    /// The application and metric from which a new licence takes its use rights.
    /// </summary>
    public class LicenseTemplate
    {
        public LicenseTemplate(int? templateApplicationID, int? softwareLicenseMetricID)
        {
            TemplateApplicationID = templateApplicationID;
            SoftwareLicenseMetricID = softwareLicenseMetricID;
        }

        /// <summary>
        /// The application that the new licence covers and whose updates it follows, or null where none.
        /// </summary>
        public int? TemplateApplicationID { get; private set; }

        /// <summary>
        /// The licence metric (licence model) whose default use rights the new licence takes, or null where none.
        /// </summary>
        public int? SoftwareLicenseMetricID { get; private set; }
    }
}
