/*
 * Builds a downloadable zip of LMS audit evidence and reports whether that evidence is being
 * generated. GetOracleLMSAuditEvidence loads a stored evidence document. Unscoped users get it by
 * name only, and scoped users get it filtered to their operator. It opens that document as a zip,
 * or starts an empty one, and then adds two CSV entries. Each CSV comes from a stored procedure
 * whose first cell holds XML, run through an embedded XSLT stylesheet. RequestLMSReportGeneration
 * queues a batch process for the current operator. GetOracleLmsStatus combines the stored
 * document's attach date with whether such a batch job is pending.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Welrotec.Web.Logic.Services.BatchProcesses;
using Welrotec.Web.Data.ViewModels;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Xsl;
using System.IO;

using GalveTix.Compliance.Database.API;
using Ionic.Zip;
using Welrotec.Web.Logic.Services.Operators;
using Welrotec.Web.Logic.Services.SystemSettings;
using DevExpress.Xpo.DB;

namespace Welrotec.Web.Logic.Services.OracleLmsAuditEvidence
{
    /// <summary>
    /// Session, DatabaseLayer and CurrentOperatorID come from the base class. The injected services
    /// handle batch jobs, user scope and time zone conversion.
    /// </summary>
    public class OracleLmsAuditEvidenceService : LogicServiceBase<IOracleLmsAuditEvidenceService>, IOracleLmsAuditEvidenceService
    {
        #region Fields

        private IBatchProcessService m_batchProcessService;
        private IAccountsService m_accountService;
        private ISystemSettingsService m_systemSettingsService;

        #endregion

        #region Constructor

        public OracleLmsAuditEvidenceService(
           GalveTix.Compliance.Database.API.IComplianceDatabaseLayer databaseLayer,
           IBatchProcessService batchProcessService,
            IAccountsService accountService,
            ISystemSettingsService systemSettingsService)
            : base(databaseLayer)
        {
            m_batchProcessService = batchProcessService;
            m_accountService = accountService;
            m_systemSettingsService = systemSettingsService;
        }
        #endregion

        public IEnumerable<OracleLmsListmodel> GetAllOracleLmsAuditEvidence()
        {
            // The query is returned without being enumerated, so rows are read only when the
            // caller iterates it.
            IEnumerable<OracleLmsListmodel> results = Session.Query<OracleLmsListmodel>();
            return results;
        }

        public OracleLmsFile GetOracleLMSAuditEvidence()
        {
            DocumentCollection result = null;
            var file = new OracleLmsFile();
            file.Name = "OracleLMSEvidence.zip";
            // Unscoped users keep the default zip name. Scoped users get a name that carries the
            // operator name.
            if (m_accountService.IsUnscopedUser())
            {
                result = DatabaseLayer.GetResults<DocumentCollection, Document>(DatabaseLayer.Document, "GetOracleAuditEvidenceDocumentFile",
                    DatabaseLayer.CreateParameter("@DocumentName", GalveTix.Implementation.Configuring.ConfApi.ComplianceConf.ComplianceOracleLMSAuditEvidenceFileName.Value)
);
            }
            else
            {
                result = DatabaseLayer.GetResults<DocumentCollection, Document>(DatabaseLayer.Document, "GetOracleAuditEvidenceDocumentFileScoped",
                    DatabaseLayer.CreateParameter("@DocumentName", GalveTix.Implementation.Configuring.ConfApi.ComplianceConf.ComplianceOracleLMSAuditEvidenceFileName.Value),
                    DatabaseLayer.CreateParameter("@ComplianceOperatorID", CurrentOperatorID)
                    );
                // The zip is named after the operator that owns the found document. When no
                // document was found, the current operator's name is used.
                var operatorName = DatabaseLayer.ComplianceOperator.GetByID(result != null && result.Any() ? result[0].ComplianceOperatorID : CurrentOperatorID).OperatorName;
                if (string.IsNullOrEmpty(operatorName))
                {
                    operatorName = "";
                }
                else
                {
                    // Each character that is invalid in a file name splits the name, and the
                    // pieces are rejoined with underscores, so "A/B" becomes "A_B".
                    operatorName = string.Join("_", operatorName.Split(Path.GetInvalidFileNameChars()));
                }
                // The operator part is capped at 40 characters, so a 55-character name keeps its
                // first 40. An empty name gives "OracleLMSEvidence__scoped.zip".
                file.Name = "OracleLMSEvidence_" + operatorName.Substring(0, operatorName.Length > 40 ? 40 : operatorName.Length) + "_scoped.zip";
            }
            ZipFile evidenceZipFile = null;
            // When a stored archive exists, its bytes are opened as the base zip and the two CSVs
            // are added next to its entries. Otherwise the zip holds only the CSVs.
            if (result != null && result.Any())
            {
                evidenceZipFile = ZipFile.Read(new MemoryStream(result[0].DocumentFile));
            }
            else
            {
                evidenceZipFile = new ZipFile();
            }

            // Each CSV is built by a procedure that returns XML in its first cell, transformed by
            // the matching embedded stylesheet.
            evidenceZipFile.AddEntry("ORCL_DETAIL.csv", GenerateLMSreportFromData(Session.ExecuteProcedure("GetOracleLMSHardwareDetails"), Properties.Resources.OracleLMSHardware_XSL));
            evidenceZipFile.AddEntry("ORCL_OVERVIEW.csv", GenerateLMSreportFromData(Session.ExecuteProcedure("GetOracleLMSOverview"), Properties.Resources.OracleLMSOverview_XSL));

            using (MemoryStream outstream = new MemoryStream())
            {
                evidenceZipFile.Save(outstream);
                outstream.Position = 0;
                // ToArray copies the whole buffer whatever the Position is, so the bytes stay
                // valid after the stream is disposed.
                file.File = outstream.ToArray();

                return file;
            }
        }

        private byte[] GenerateLMSOverviewReportFromData(SelectedData data)
        {
            return GenerateLMSreportFromData(data, Properties.Resources.OracleLMSOverview_XSL);
        }

        /// <summary>
        /// Only the first value of the first row of the first result set is read as XML. An empty
        /// result set fails on this indexing before any transform runs.
        /// </summary>
        private byte[] GenerateLMSreportFromData(SelectedData data, string dataTransform)
        {
            string xml = data.ResultSet[0].Rows[0].Values[0].ToString();

            Stream inputStream = new MemoryStream(Encoding.UTF8.GetBytes(xml));
            // DTD processing is prohibited for the data XML. The stylesheet reader below keeps its
            // default settings.
            XmlReader xmlreader = new XmlTextReader(inputStream) { DtdProcessing = DtdProcessing.Prohibit };

            // The stylesheet is loaded from the resource string on every call. Its own output
            // settings decide how the CSV bytes are written.
            XslCompiledTransform xslt = new XslCompiledTransform();
            Stream _FileStream = new MemoryStream(Encoding.UTF8.GetBytes(dataTransform));
            XmlReader _XmlTextReader = new XmlTextReader(_FileStream);

            //read the XSLT
            xslt.Load(_XmlTextReader);

            using (var memStream = new MemoryStream())
            {
                xslt.Transform(xmlreader, null, memStream);
                memStream.Position = 0;

                return memStream.ToArray();
            }
        }

        public OracleLmsStatusModel GetOracleLmsStatus()
        {
            // FirstOrDefault without ordering takes any LMS document of the current operator, so
            // the query decides which document supplies the date.
            Document oracleReportDocument = Session.Query<Document>()
                .FirstOrDefault(x => x.ComplianceOperatorID == CurrentOperatorID && x.IsOracleLMS == true);

            OracleLmsStatusModel resultModel = new OracleLmsStatusModel();

            if (oracleReportDocument != null)
            {
                // AttachDate is treated as UTC and converted to the operator's time zone.
                // LastCompleted stays null when the operator has no document.
                resultModel.LastCompleted = m_systemSettingsService.ConvertToOperatorTimeZoneFromUTC(oracleReportDocument.AttachDate);
            }
            else
            {
                resultModel.LastCompleted = null;
            }
            resultModel.HasPendingReport = HasPendingLMSReportGeneration();
            resultModel.IsUnscopedUser = m_accountService.IsUnscopedUser();


            return resultModel;
        }

        /// <summary>
        /// Checks if any Oracle LMS report generation jobs waiting/pending
        /// </summary>
        /// <returns>True if any pending report generation jobs found</returns>
        public bool HasPendingLMSReportGeneration()
        {
            return m_batchProcessService.HasPendingProcessExecution((int)BatchProcessExecutionType.GenerateOracleLmsarchive);
        }

        public Guid RequestLMSReportGeneration()
        {
            // The operator ID is passed as the job's only parameter, and the Guid returned by
            // Create identifies the queued job. The archive itself is produced outside this call.
            var processType = BatchProcessExecutionType.GenerateOracleLmsarchive;
            var parameters = new Dictionary<string, object>();
            parameters.Add("OperatorId", CurrentOperatorID);
            return m_batchProcessService.Create(processType, null, parameters);
        }
    }
}
