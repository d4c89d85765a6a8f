namespace GalveTix.Implementation.Configuring.ConfApi
{
    /// <summary>
    /// The compliance settings of the product's configuration.
    /// </summary>
    public static class ComplianceConf
    {
        /// <summary>
        /// The name of the document that holds the Oracle LMS audit evidence archive that the batch process generates.
        /// </summary>
        public static readonly ConfSetting ComplianceOracleLMSAuditEvidenceFileName = new ConfSetting("ComplianceOracleLMSAuditEvidenceFileName", "OracleLMSAuditEvidence.zip");
    }
}
