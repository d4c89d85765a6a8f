namespace GalveTix.Implementation.Configuring.ConfApi
{
    /// <summary>
    /// The compliance product's configuration settings that the web logic reads, each from the application
    /// setting of its name, else its default.
    /// </summary>
    public static class ComplianceConf
    {
        /// <summary>
        /// The folder that uploaded import files are written to: a path starting with "/" lies under the web
        /// application's App_Data folder; otherwise an absolute path.
        /// </summary>
        public static ConfSetting ComplianceDataImportDirectory
        {
            get { return new ConfSetting("ComplianceDataImportDirectory", "/DataImport"); }
        }

        /// <summary>
        /// The name of the document that holds the Oracle LMS audit evidence archive that the batch process generates.
        /// </summary>
        public static ConfSetting ComplianceOracleLMSAuditEvidenceFileName
        {
            get { return new ConfSetting("ComplianceOracleLMSAuditEvidenceFileName", "OracleLMSAuditEvidence.zip"); }
        }
    }
}
