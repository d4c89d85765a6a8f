/*
 * Receives uploaded business-data files (purchase orders, enterprise groups, user assignments,
 * license statements and one-off inventory sheets) and stages each under a per-upload folder named
 * by a Guid before handing the work to the batch-processing service. For the generic imports,
 * SaveFilesToDisk writes the upload as source.<ext> next to an mgsbi.xml import configuration
 * built from an embedded XML template. CSV uploads then get a schema.ini from
 * CreateSchemaFileForImport, which reads the source.csv already written, so saving must come
 * first. The same Guid ties together the folder, the import name in the configuration, the
 * activity events and the batch task. The license statement path instead parses the file
 * in-process, creates purchases through a stored procedure, attaches the file as a document and
 * then queues processing or closes the task.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.Configuration;
using System.Web.Hosting;
using System.Xml;
using Welrotec.Common.Logging;
using Welrotec.Common.Logging.ActivityLogging;
using Welrotec.LicenseManagement;
using Welrotec.SaaS.Transport.Packaging;
using Welrotec.Web.Core;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.DataFeeds;
using Welrotec.Web.Logic.Configuration;
using Welrotec.Web.Logic.Persistence;
using Welrotec.Web.Logic.Services;
using Welrotec.Web.Logic.Services.BatchProcesses;
using Welrotec.Web.Logic.Services.Documents;
using GalveTix.Compliance;
using GalveTix.Compliance.Common;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Importer.Logic;
using GalveTix.Implementation.Configuring.ConfApi;
using Welrotec.ActivityLogging;
using Welrotec.BatchProcessing;
using Welrotec.BatchProcessing.Data;
using Welrotec.MessageQueue.Common;
using Kent.Boogaart.KBCsv;

namespace Welrotec.Web.Logic
{
    using ActivityLogging = Welrotec.Common.Logging.ActivityLogging;

    /// <summary>
    /// Each public import method makes its own Guid and folder and keeps its working data in
    /// locals; the only instance state the methods share is the two activity loggers, whose source
    /// and target each call reassigns before logging.
    /// </summary>
    public class DataImportService : LogicServiceBase<IDataImportService>, IDataImportService
    {
        /// <summary>
        /// Appended to the Guid folder name of one-off inventory uploads;
        /// CleanupUnusedOneOffUploads finds sibling upload folders by this suffix, so folders
        /// without it are never deleted there.
        /// </summary>
        public const string OneOffUploadsFolderSuffix = ".oneoff";

        /// <summary>
        /// Fixed name of the import configuration written into each working folder, so staging
        /// again with the same Guid replaces it.
        /// </summary>
        private const string CONFIG_FILE_OUTPUT_NAME = "mgsbi.xml";

        /// <summary>
        /// Manifest resource names of the embedded XML templates, loaded from the executing
        /// assembly by WriteConfigurationFile, so each must match an embedded resource exactly;
        /// IBMPASSPORTADVANTAGE_CONFIG_RESOURCE is also compared by value to decide whether the
        /// FileName attribute is set.
        /// </summary>
        private const string PURCHASE_ORDER_CONFIG_RESOURCE
            = "Welrotec.Web.Logic.DataImport.MGSBI_POImport.xml";

        private const string ENTERPRISE_GROUP_CONFIG_RESOURCE
            = "Welrotec.Web.Logic.DataImport.MGSBI_EntGroupImport.xml";

        private const string USER_ASSIGNMENT_CONFIG_RESOURCE
            = "Welrotec.Web.Logic.DataImport.MGSBI_UserAssignmentImport.xml";

        private const string IBMPASSPORTADVANTAGE_CONFIG_RESOURCE
            = "Welrotec.Web.Logic.DataImport.MGSBI_IBMPassportAdvantageImport.xml";

        /// <summary>
        /// Base name the upload gets on disk; WriteFileToDisk appends the upload's own extension,
        /// giving e.g. source.xlsx or source.csv, and the schema.ini section header is built from
        /// source.csv.
        /// </summary>
        private const string BUSINESS_DATA_IMPORT_FILENAME = "source";

        /// <summary>
        /// Compared against lower-cased extensions in IsCSVImport and SetImportType, so it has to
        /// stay lower case with its leading dot.
        /// </summary>
        private const string BUSINESS_DATA_IMPORT_CSV_EXTENSION = ".csv";

        /// <summary>
        /// Base names of the one-off inventory sheets; the same names are used for uploaded sheets
        /// through _typeFilenameMap and for the templates copied by CopyEmptyTemplateToDisk.
        /// </summary>
        private const string CSV_COMPUTER_DATA_IMPORT_FILENAME = "Computer";
        private const string CSV_ACCESS_DATA_IMPORT_FILENAME = "AccessEvidence";
        private const string CSV_INSTALLER_DATA_IMPORT_FILENAME = "InstallerEvidence";
        private const string CSV_FILE_DATA_IMPORT_FILENAME = "FileEvidence";
        private const string CSV_WMI_DATA_IMPORT_FILENAME = "WmiEvidence";
        private const string CSV_REMOTEACCESSFILE_IMPORT_FILENAME = "RemoteAccessFile";
        private const string CSV_REMOTEACCESSINSTALLER_IMPORT_FILENAME = "RemoteAccessInstaller";
        private const string CSV_ORACLE_DATA_IMPORT_FILENAME = "OracleDatabaseUser";
        private const string CSV_VMPOOL_DATA_IMPORT_FILENAME = "VMPool";
        private const string CSV_CLUSTER_DATA_IMPORT_FILENAME = "Cluster";
        private const string CSV_CLUSTERGROUP_DATA_IMPORT_FILENAME = "ClusterGroup";
        private const string CSV_CLUSTERHOSTAFFINITYRULE_DATA_IMPORT_FILENAME = "ClusterHostAffinityRule";

        /// <summary>
        /// Logger for the upload, import and failure events; LogStatus and the IBMPassportAdvantage
        /// branch reassign its source before they log.
        /// </summary>
        private ActivityLogging.IActivityLogger _ActivityLogger;

        /// <summary>
        /// Built with the DataImportOneOff logger type and used only by
        /// ActivityCompletedInventoryOneOffFiles.
        /// </summary>
        private ActivityLogging.IActivityLogger _ActivityLoggerOneOff;

        /// <summary>
        /// Persists one-off import connection models in SaveUploadConnection.
        /// </summary>
        private readonly InventoryOneOffImportStrategy m_persistence;
        private readonly IDocumentsService m_documentsService;

        private static readonly ILogger logger = LogManager.GetLogger<DataImportService>();
        /// <summary>
        /// Named logger used only by ImportMicrosoftLicenseStatement, kept apart from the class
        /// logger.
        /// </summary>
        private static ILogger baselineLogger = LogManager.GetLogger("BaselineImport.WebUI");

        private IDataImportConfiguration m_dataImportConfiguration;
        private IBatchProcessService m_batchProcessService;

        /// <summary>
        /// Maps each one-off upload type to its on-disk base name; ImportInventoryOneOff only logs
        /// a warning for a type missing here and writes nothing.
        /// </summary>
        private Dictionary<InventoryOneOffUploadType, string> _typeFilenameMap =
            new Dictionary<InventoryOneOffUploadType, string>
            {
                { InventoryOneOffUploadType.Computer, CSV_COMPUTER_DATA_IMPORT_FILENAME },
                { InventoryOneOffUploadType.AccessEvidence, CSV_ACCESS_DATA_IMPORT_FILENAME },
                { InventoryOneOffUploadType.InstallerEvidence, CSV_INSTALLER_DATA_IMPORT_FILENAME },
                { InventoryOneOffUploadType.FileEvidence, CSV_FILE_DATA_IMPORT_FILENAME },
                { InventoryOneOffUploadType.WmiEvidence, CSV_WMI_DATA_IMPORT_FILENAME },
                { InventoryOneOffUploadType.RemoteAccessFile, CSV_REMOTEACCESSFILE_IMPORT_FILENAME},
                { InventoryOneOffUploadType.RemoteAccessInstaller, CSV_REMOTEACCESSINSTALLER_IMPORT_FILENAME},
                { InventoryOneOffUploadType.Oracle, CSV_ORACLE_DATA_IMPORT_FILENAME },
                { InventoryOneOffUploadType.VMPool, CSV_VMPOOL_DATA_IMPORT_FILENAME },
                { InventoryOneOffUploadType.Cluster, CSV_CLUSTER_DATA_IMPORT_FILENAME },
                { InventoryOneOffUploadType.ClusterGroup, CSV_CLUSTERGROUP_DATA_IMPORT_FILENAME },
                { InventoryOneOffUploadType.ClusterHostAffinityRule, CSV_CLUSTERHOSTAFFINITYRULE_DATA_IMPORT_FILENAME },
            };

        /// <summary>
        /// purchaseOrderConfig, batchProcessService and persistence must be non-null; both activity
        /// loggers are built here from the same databaseLayer, one per logger type.
        /// </summary>
        public DataImportService(IComplianceDatabaseLayer databaseLayer, IDataImportConfiguration purchaseOrderConfig,
                                 IBatchProcessService batchProcessService, InventoryOneOffImportStrategy persistence, IDocumentsService documentsService)
            : base(databaseLayer)
        {
            Ensure.ArgumentNotNull("purchaseOrderConfig", purchaseOrderConfig);
            Ensure.ArgumentNotNull("batchProcessService", batchProcessService);
            Ensure.ArgumentNotNull("persistence", persistence);

            m_dataImportConfiguration = purchaseOrderConfig;
            m_batchProcessService = batchProcessService;
            _ActivityLogger = ActivityLoggerFactory.Create(ActivityLoggerType.DataImport, databaseLayer);
            _ActivityLoggerOneOff = ActivityLoggerFactory.Create(ActivityLoggerType.DataImportOneOff, databaseLayer);
            m_persistence = persistence;
            m_documentsService = documentsService;
        }

        /// <summary>
        /// Stages a purchase-order file and queues its import. Standard uploads rethrow on failure
        /// and queue the batch only after staging succeeded; the IBMPassportAdvantage branch
        /// catches every exception, logs it and returns normally, so the caller learns of a failure
        /// only from the activity log. Any other format value leaves the switch with just the
        /// opening upload event logged.
        /// </summary>
        public void ImportPurchaseOrders(Stream fileStream, string fileName,
            PurchaseOrderFormatType purchaseOrderFormatType = PurchaseOrderFormatType.Standard)
        {
            Guid guid = Guid.NewGuid();
            LogStatus((int)ActivityLogging.ActivitySource.System, (int)ActivityLogging.EventType.UploadPurchaseOrderFile,
                (int)ActivityLogging.EventTarget.Purchases_Upload, fileName, guid);

            switch (purchaseOrderFormatType)
            {
                case PurchaseOrderFormatType.Standard:
                {
                    try
                    {
                        // Date is passed as a date field so Excel queries add a FORMAT(...) AS
                        // Date_Formatted column; for CSV the query ignores it and the schema's
                        // DateTimeFormat line governs dates instead.
                        SaveFilesToDisk(fileStream, fileName, PURCHASE_ORDER_CONFIG_RESOURCE, "Purchase Orders",
                            new[] { "Date" }, guid: guid);
                        // The schema reads the header of the source.csv just written, so it must
                        // follow SaveFilesToDisk; Excel uploads need no schema.ini.
                        if (IsCSVImport(fileName))
                        {
                            CreateSchemaFileForPurchaseOrderImport(guid);
                        }
                        // Passing fileName and the stream makes LogStatus record the file name and
                        // a readable size, so the stream must still report its Length.
                        LogStatus((int)ActivityLogging.ActivitySource.System, (int)ActivityLogging.EventType.UploadSuccess,
                                  (int)ActivityLogging.EventTarget.Purchases_Upload, fileName, guid, fileName, fileStream);
                    }
                    catch (Exception ex)
                    {
                        LogStatus((int)ActivityLogging.ActivitySource.System, (int)ActivityLogging.EventType.UploadFailed,
                                  (int)ActivityLogging.EventTarget.Purchases_Upload, fileName, guid, "", null, ex.Message);

                        // Rethrowing leaves the method before the batch task is created, so a
                        // failed stage never queues an import.
                        throw;
                    }

                    // This call is outside the try, so a failure to create the batch task
                    // propagates without an UploadFailed event from this method.
                    m_batchProcessService.Create(BatchProcessExecutionType.PurchaseOrderLineImport, guid, new { FileName = fileName });
                    break;
                }

                case PurchaseOrderFormatType.IBMPassportAdvantage:
                {
                    // With every exception swallowed below, this flag alone chooses the closing
                    // success or failure event; it turns true only after the batch task was
                    // created.
                    bool importPASuccessful = false;
                    string errorString = "";

                    // Sets the source and target names used by the LogEvent calls below; LogStatus
                    // later reassigns the source on the same logger.
                    _ActivityLogger.AssignSource((int)ActivityLogging.ActivitySource.System, Properties.Resources.IBMPPAActivitySourceGUI);
                    _ActivityLogger.AssignTarget((int)ActivityLogging.EventTarget.Purchases_Upload, Properties.Resources.IBMPPATargetTypeGUI);

                    try
                    {
                        _ActivityLogger.LogEvent((int)ActivityLogging.EventType.UploadPAPurchaseOrderFile);
                        SaveFilesToDisk(fileStream, fileName, IBMPASSPORTADVANTAGE_CONFIG_RESOURCE, "IBMPurchase Orders",
                            new[] { "Date" }, guid: guid);

                        _ActivityLogger.LogEvent((int)ActivityLogging.EventType.PACSVSavedSuccess);
                        if (IsCSVImport(fileName))
                        {
                            CreateSchemaFileForIBMPurchaseOrderImport(guid);
                        }

                        // Unlike the Standard branch, batch creation sits inside the try, so its
                        // failure is logged and reported as a failed upload.
                        m_batchProcessService.Create(BatchProcessExecutionType.IBMPassportAdvantageImport, guid, new { FileName = fileName });
                        _ActivityLogger.LogEvent((int)ActivityLogging.EventType.PACSVBatchTaskEnqueueSuccess);
                        importPASuccessful = true;
                    }
                    catch (FileNotFoundException fnfe)
                    {
                        // FileNotFoundException and FileLoadException derive from IOException, so
                        // their handlers must stay ahead of the IOException handler to be reported
                        // with their own event IDs.
                        _ActivityLogger.LogEvent((int)ActivityLoggerEventIDBase.PAFileNotFoundException, new EventReportParameter
                        {
                            EventParameterTypeID = (int)ActivityLoggerEventParameterTypeID.ErrorMessage, 
                            Value = fnfe.Message.ToString()
                        });
                        errorString = fnfe.Message;
                    }
                    catch (FileLoadException fle)
                    {
                        _ActivityLogger.LogEvent((int)ActivityLoggerEventIDBase.PAFileLoadException, new EventReportParameter
                        {
                            EventParameterTypeID = (int)ActivityLoggerEventParameterTypeID.ErrorMessage, 
                            Value = fle.Message.ToString()
                        });
                        errorString = fle.Message;
                    }
                    catch (IOException ioe)
                    {
                        _ActivityLogger.LogEvent((int)ActivityLoggerEventIDBase.PAIOException, new EventReportParameter
                        {
                            EventParameterTypeID = (int)ActivityLoggerEventParameterTypeID.ErrorMessage, 
                            Value = ioe.Message.ToString()
                        });
                        errorString = ioe.Message;
                    }
                    catch (Exception ex)
                    {
                        _ActivityLogger.LogEvent((int)ActivityLoggerEventIDBase.PAException, new EventReportParameter
                        {
                            EventParameterTypeID = (int)ActivityLoggerEventParameterTypeID.ErrorMessage, 
                            Value = ex.Message.ToString()
                        });
                        errorString = ex.Message;
                    }

                    // The closing events use StrategyTargetIdUI.Purchase_Upload as target; the
                    // failure event carries errorString, the message of whichever handler ran.
                    if (importPASuccessful)
                    {
                        LogStatus((int)ActivityLogging.ActivitySource.System, (int)ActivityLogging.EventType.UploadSuccess,
                                               (int)StrategyTargetIdUI.Purchase_Upload, fileName,
                                               guid, fileName, fileStream);
                    }
                    else
                    {
                        LogStatus((int)ActivityLogging.ActivitySource.System, (int)ActivityLogging.EventType.UploadFailed,
                                               (int)StrategyTargetIdUI.Purchase_Upload, fileName,
                                               guid, "", null, errorString);
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Runs a license statement import in three phases: parse the file into baseline XML,
        /// create purchases from it and attach the file, then either queue a processing task or
        /// mark the task completed. isParsedSuccessfully gates the later phases and is cleared by a
        /// failure in either of the first two. Failures inside the try blocks are logged and their
        /// logs saved rather than thrown; the returned flags and message report the outcome.
        /// </summary>
        public BaselineImportResult ImportMicrosoftLicenseStatement(Stream fileStream, string fileName, bool autoProcessAndAccept)
        {
            BaselineImportResult result = new BaselineImportResult();
            Guid guid = Guid.NewGuid();
            ComplianceCommonResult parseResult;
            string recordSetContent = string.Empty;
            // Stays DateTime.MinValue unless parsing succeeds; phase two only runs after a
            // successful parse, so the stored procedure always receives the parsed date.
            DateTime baselineDate = new DateTime();
            int purchaseOrderId = 0;
            bool isParsedSuccessfully = true;
            // Relative to LoggingConfigurator.LoggingConfigPath; SaveLogFileToDatabase zips this
            // folder, e.g. BaselineImport\<guid>, for each step it records.
            string logFileDirectory = @"BaselineImport\" + guid.ToString();

            // Sets the upload Guid as the SessionUID context property for the log entries that
            // follow.
            LoggingConfigurator.SetContextLoggerProperty("SessionUID", guid.ToString());

            baselineLogger.Info("Task Id: {0}", guid.ToString());
            baselineLogger.Info("Beginning upload of Microsoft License Statement: {0}.", fileName);
            LogStatus((int)ActivityLogging.ActivitySource.Web, (int)ActivityLogging.EventType.UploadMicrosoftLicenseStatementFile,
                     (int)ActivityLogging.EventTarget.Purchases_BaselineImport, fileName, guid);

            // Upload
            try
            {
                var uploadStopwatch = baselineLogger.StartDebugStopwatch("Upload");

                // Pre Process File
                MicrosoftLicenseStatementPreProcessor preProcessor = new MicrosoftLicenseStatementPreProcessor();
                // The preprocessor reads the upload stream and returns a result whose Data holds
                // the baseline XML on success.
                parseResult = preProcessor.ImportMLS(fileStream);

                if (parseResult.Success)
                {
                    // The XML text is kept both for the date lookup here and for the stored
                    // procedure in phase two.
                    recordSetContent = parseResult.Data.ToString();

                    // Extract baseline date
                    var xmlDoc = new XmlDocument();
                    // Disables resolution of external entities and DTDs while loading the
                    // preprocessor's XML.
                    xmlDoc.XmlResolver = null;
                    xmlDoc.LoadXml(recordSetContent);
                    // BaselineDate on the root BaselineData element must match yyyy/M/d under
                    // invariant culture, e.g. 2021/3/7 or 2021/12/25; a missing element or
                    // attribute, or another format, throws and is handled as a failed upload.
                    baselineDate = DateTime.ParseExact(xmlDoc.SelectSingleNode("/BaselineData").Attributes["BaselineDate"].Value, "yyyy/M/d", System.Globalization.CultureInfo.InvariantCulture);

                    result.BaselineDataParsedSuccessfully = true;

                    baselineLogger.Info("Upload of Microsoft License Statement completed successfully.");
                    LogStatus((int)ActivityLogging.ActivitySource.Web, (int)ActivityLogging.EventType.UploadMicrosoftLicenseStatementFileSuccess,
                              (int)ActivityLogging.EventTarget.Purchases_BaselineImport, fileName, guid, fileName, fileStream);

                    uploadStopwatch.Stop();
                    baselineLogger.Debug("Upload completed in {0} seconds.", uploadStopwatch.Elapsed.TotalSeconds);
                }
                else
                {
                    isParsedSuccessfully = false;
                    baselineLogger.Error("Upload of Microsoft License Statement was unsuccessful. Error: {0}", parseResult.Message);
                    LogStatus((int)ActivityLogging.ActivitySource.Web, (int)ActivityLogging.EventType.UploadMicrosoftLicenseStatementFileFailed,
                              (int)ActivityLogging.EventTarget.Purchases_BaselineImport, fileName, guid, "", null, parseResult.Message);

                    // This call and the one in the catch save the upload phase's logs under task
                    // step 35.
                    SaveLogFileToDatabase(35, guid, logFileDirectory, "{0}_{1}.zip");
                }
            }
            catch (Exception ex)
            {
                isParsedSuccessfully = false;
                baselineLogger.Error(ex, "Upload of Microsoft License Statement was unsuccessful.");
                LogStatus((int)ActivityLogging.ActivitySource.Web, (int)ActivityLogging.EventType.UploadMicrosoftLicenseStatementFileFailed,
                          (int)ActivityLogging.EventTarget.Purchases_BaselineImport, fileName, guid, "", null, ex.Message);

                SaveLogFileToDatabase(35, guid, logFileDirectory, "{0}_{1}.zip");
            }

            // Import - only proceed if the Microsoft License Statement was successfully parsed
            if (isParsedSuccessfully)
            {
                baselineLogger.Info("Beginning import of baseline purchases.");
                LogStatus((int)ActivityLogging.ActivitySource.Web, (int)ActivityLogging.EventType.ImportBaselinePurchasesFile,
                          (int)ActivityLogging.EventTarget.Purchases_BaselineImport, fileName, guid);

                try
                {
                    // Create Purchases 
                    using (baselineLogger.StartDebugStopwatch("Import of purchases"))
                    {
                        // The procedure takes the source label MLS, the baseline date, the whole
                        // XML and the current operator, and returns the new purchase order ID; 0
                        // is later read as no purchases created.
                        purchaseOrderId = DatabaseLayer.Procedures.PurchaseOrderProcessBaseline("MLS", baselineDate, recordSetContent, CurrentOperatorID);
                    }

                    baselineLogger.Debug("Purchases created with PurchaseOrderID: {0}", purchaseOrderId);

                    // Attach Microsoft License Statement to Purchases as Documents
                    using (var importDocumentStopwatch = baselineLogger.StartDebugStopwatch("Attaching of Microsoft License Statement to purchases"))
                    {

                        // If no purchase order matches, for example when the ID is 0, the
                        // statement is not attached and the method goes on to the counts.
                        var purchaseOrder = DatabaseLayer.Session.Query<PurchaseOrder>()
                                                .Where(x => x.PurchaseOrderID == purchaseOrderId)
                                                .FirstOrDefault();

                        if (purchaseOrder != null)
                        {
                            var document = new DocumentModel();

                            byte[] tmpBytes = new byte[0];
                            using (var ms = new MemoryStream())
                            {
                                // Rewinds the upload stream because the preprocessor already read
                                // it; a stream that cannot seek throws here and fails the import
                                // phase.
                                fileStream.Position = 0;
                                fileStream.CopyTo(ms);
                                tmpBytes = ms.ToArray();
                            }
                            document.DocumentSize = tmpBytes.Length;
                            document.DocumentFile = tmpBytes;
                            document.DocumentDescription = purchaseOrder.ShortDescription;
                            document.Name = fileName;
                            document.DocumentTypeID = (int)DocumentType.DocumentMicrosoftLicensingStatement;
                            document.FileType = "";
                            document.OwnerObjectId = purchaseOrderId;

                            m_documentsService.AddDocument(document, DocumentOwnerObjectType.PurchaseOrder, purchaseOrderId);
                        }
                    }

                    // Retrieve Baseline Result Counts
                    var getResultsStopwatch = baselineLogger.StartDebugStopwatch("Retrieval of purchase counts");

                    // Each Count below runs its own query over this purchase order's detail lines;
                    // the three typed counts need not add up to the total when other detail types
                    // exist.
                    var purchaseOrderDetails = DatabaseLayer.Session.Query<PurchaseOrderDetail>()
                                                .Where(p => p.PurchaseOrderID == purchaseOrderId);
                    var purchaseOrderLinesCount = purchaseOrderDetails.Count();

                    var softwareUpgradeCount = purchaseOrderDetails
                                                    .Where(p => p.PurchaseOrderDetailTypeID == (int)PurchaseOrderDetailType.BaselineSoftware)
                                                    .Count();

                    var softwareMaintenanceCount = purchaseOrderDetails
                                                    .Where(p => p.PurchaseOrderDetailTypeID == (int)PurchaseOrderDetailType.SoftwareMaintenance)
                                                    .Count();

                    var softwareUpdateCount = purchaseOrderDetails
                                                .Where(p => p.PurchaseOrderDetailTypeID == (int)PurchaseOrderDetailType.SoftwareUpdate)
                                                .Count();

                    getResultsStopwatch.Dispose();

                    // Any non-zero purchase order ID counts as purchases created.
                    result.BaselinePurchasesCreatedSuccessfully = purchaseOrderId == 0 ? false : true;
                    // Two resource formats take the same four counts in the same order: one builds
                    // the message returned to the caller, the other is recorded with the success
                    // event.
                    result.BaselineResultMessage = String.Format(Properties.Resources.PurchaseUpload_MLS_Result_Counts,
                                                                  purchaseOrderLinesCount,
                                                                  softwareUpgradeCount,
                                                                  softwareMaintenanceCount,
                                                                  softwareUpdateCount);

                    var resultMessage = String.Format(Properties.Resources.PurchaseUpload_MLS_ResultMessage,
                                                       purchaseOrderLinesCount,
                                                       softwareUpgradeCount,
                                                       softwareMaintenanceCount,
                                                       softwareUpdateCount);

                    baselineLogger.Info("Import of Microsoft License Statement completed successfully.");
                    baselineLogger.Info("{0} total purchases created.", purchaseOrderLinesCount);
                    baselineLogger.Info("{0} software baseline purchases created.", softwareUpgradeCount);
                    baselineLogger.Info("{0} software maintenance purchases created.", softwareMaintenanceCount);
                    baselineLogger.Info("{0} software upgrade purchases created.", softwareUpdateCount);

                    LogStatus((int)ActivityLogging.ActivitySource.Web, (int)ActivityLogging.EventType.ImportBaselineFileSuccess,
                              (int)ActivityLogging.EventTarget.Purchases_BaselineImport, fileName, guid, fileName, fileStream, null, resultMessage);
                }
                catch (Exception ex)
                {
                    // Clearing the flag here skips phase three, so no processing task is queued
                    // for a failed import.
                    isParsedSuccessfully = false;
                    result.BaselineResultMessage = Properties.Resources.PurchaseUpload_MLS_Result_Error;
                    baselineLogger.Error(ex, "Import of Microsoft License Statement was unsuccessful.");
                    LogStatus((int)ActivityLogging.ActivitySource.Web, (int)ActivityLogging.EventType.ImportBaselineFileFailed,
                              (int)ActivityLogging.EventTarget.Purchases_BaselineImport, fileName, guid, "", null, ex.Message);

                    SaveLogFileToDatabase(36, guid, logFileDirectory, "{0}_{1}.zip");
                }
            }
            else
            {
                // Parsing failed, so the error message is returned and the import and processing
                // phases are skipped.
                result.BaselineResultMessage = Properties.Resources.PurchaseUpload_MLS_Result_Error;
            }
    
            // Process and Accept Purchases 
            if (isParsedSuccessfully)
            {
                // With autoProcessAndAccept the file name and purchase order ID go to a
                // BaselineImportProcessing batch task keyed by the same Guid; otherwise this
                // Guid's task-status records are closed directly.
                if (autoProcessAndAccept)
                {
                    baselineLogger.Info("Creating batch processor task to process baseline purchases.");
                    LogStatus((int)ActivityLogging.ActivitySource.Web, (int)ActivityLogging.EventType.QueueBaselinePurchasesProcessingTask,
                              (int)ActivityLogging.EventTarget.Purchases_BaselineImport, fileName, guid);

                    // Enqueue Baseline Import Automated Process
                    try
                    {
                        var processingExtraParams = new Dictionary<string, object>();
                        processingExtraParams.Add("BaselineImportProcessingTargetName", fileName);
                        processingExtraParams.Add("BaselineImportProcessingPurchaseOrderID", purchaseOrderId);

                        // If queuing throws, BaselinePurchasesProcessedSuccessfully is left unset
                        // and the logs are saved under step 37 instead of 36.
                        m_batchProcessService.Create(BatchProcessExecutionType.BaselineImportProcessing, guid, processingExtraParams);

                        result.BaselinePurchasesProcessedSuccessfully = true;
                        // Appends two line breaks and the background-task notice to the counts
                        // message built in phase two.
                        result.BaselineResultMessage = result.BaselineResultMessage + Environment.NewLine + Environment.NewLine + Properties.Resources.PurchaseUpload_MLS_Results_BackgroundTask;

                        baselineLogger.Info("Batch processor task to process baseline purchases was created successfully.");
                        // Step 36 receives the logs both here, after successful queuing, and after
                        // a failed import phase.
                        SaveLogFileToDatabase(36, guid, logFileDirectory, "{0}_{1}.zip");
                    }
                    catch (Exception ex)
                    {
                        baselineLogger.Error(ex, "Creation of the batch processor task to process baseline purchases was unsuccessful.");
                        LogStatus((int)ActivityLogging.ActivitySource.Web, (int)ActivityLogging.EventType.QueueBaselinePurchasesProcessingTaskFailed,
                                  (int)ActivityLogging.EventTarget.Purchases_BaselineImport, fileName, guid, "", null, ex.Message);

                        SaveLogFileToDatabase(37, guid, logFileDirectory, "{0}_{1}.zip");
                    }
                }
                else
                {
                    baselineLogger.Info("Batch processor task to process baseline purchases was not created as the option \"Accept recommendations and process purchases\" was not checked on.", guid.ToString());
                    // Sets the auto-accept step of this Guid's task status to status 13, then
                    // marks the whole task Completed with a UTC completion time; both updates do
                    // nothing when no task status exists for the Guid.
                    UpdateTaskExecutionStatusStepEventTypeStatus(guid, (int)BatchTaskStep.PurchasesProcessingAutoAccept, 13);
                    UpdateTaskExecutionStatusEventTypeStatus(guid, (int)EventTypeStatus.Completed);
                    SaveLogFileToDatabase(36, guid, logFileDirectory, "{0}_{1}.zip");
                }
            }

            return result;
        }

        /// <summary>
        /// Stages a fixed small file through the enterprise-group pipeline and queues a batch task
        /// flagged DeploymentTest, which is what GetTestImportTaskStatus and
        /// GetTestImportTaskResult look for. No schema.ini is written here, and the Guid returned
        /// is the one Create returns.
        /// </summary>
        public Guid TestEnterpriseGroupsImport()
        {
            Guid messageID = Guid.NewGuid();
            int groupTypeID = (int)EntGroupType.Entity;
            string fileName = "testfile.csv";
            MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes("file content"));

            SaveFilesToDisk(stream, fileName, ENTERPRISE_GROUP_CONFIG_RESOURCE, "EnterpriseGroups", null,
                xmlDoc => {
                    XmlNode node = xmlDoc.SelectSingleNode("/root/Imports/Import/Object[@Name='Set GroupType']");
                    if (node != null)
                    {
                        node.Attributes["Query"].Value = String.Format("SELECT {0} AS GroupTypeID INTO #GroupTypeTempTable", groupTypeID);
                    }
                },
                messageID);

            // DeploymentTest is the flag GetValidBatchProcessExecution checks; the other values
            // are passed to the batch task as given.
            var batchExtraParams = new
            {
                FileName = fileName,
                ExecuteProcessing = Boolean.TrueString,
                DeploymentTest = Boolean.TrueString,
                GroupTypeID = 1
            };
            
            return m_batchProcessService.Create(BatchProcessExecutionType.EnterpriseGroupImport, messageID, batchExtraParams);
        }

        /// <summary>
        /// Returns the batch status ID of a deployment-test task, or -1 when no execution has this
        /// Guid or its message is not flagged DeploymentTest.
        /// </summary>
        public int GetTestImportTaskStatus(Guid messageID)
        {
            int batchProcessStatusID = -1;

            var batchProcess = GetValidBatchProcessExecution(messageID);
            if (batchProcess != null)
            {
                batchProcessStatusID = batchProcess.BatchProcessStatusID;
            }

            return batchProcessStatusID;
        }

        /// <summary>
        /// Returns null in the same cases that give -1 in GetTestImportTaskStatus; otherwise
        /// success means status Completed and the message is the execution's Output, whatever
        /// status it is in.
        /// </summary>
        public ComplianceCommonResult GetTestImportTaskResult(Guid messageID)
        {
            ComplianceCommonResult result = null;

            var batchProcess = GetValidBatchProcessExecution(messageID);
            if (batchProcess != null)
            {
                bool success = (batchProcess.BatchProcessStatusID == (int)BatchProcessStatus.Completed);
                string message = batchProcess.Output;
                result = new ComplianceCommonResult(success, message);
            }

            return result;
        }

        /// <summary>
        /// Stages an enterprise-group file with the group type injected into the template, writes a
        /// schema for CSV and queues the import; as in the Standard purchase-order path, staging
        /// failures are logged and rethrown before any batch task exists.
        /// </summary>
        public void ImportEnterpriseGroups(Stream fileStream, string fileName, int groupTypeID) 
        { 
            Guid guid = Guid.NewGuid(); 
            try 
            { 
                LogStatus((int) ActivityLogging.ActivitySource.System, (int) ActivityLogging.EventType.UploadEnterpriseGroups, 
                    (int) ActivityLogging.EventTarget.Purchases_Upload, fileName, guid); 
 
                SaveFilesToDisk(fileStream, fileName,  ENTERPRISE_GROUP_CONFIG_RESOURCE, "EnterpriseGroups", null, 
                    xmlDoc => { 
                        XmlNode node = xmlDoc.SelectSingleNode("/root/Imports/Import/Object[@Name='Set GroupType']"); 
                        if (node != null) 
                        { 
                            node.Attributes["Query"].Value = String.Format("SELECT {0} AS GroupTypeID INTO #GroupTypeTempTable", groupTypeID); 
                        } 
                    }, 
                    guid); 
 
                if (IsCSVImport(fileName)) 
                { 
                    CreateSchemaFileForEnterpriseGroupsImport(guid); 
                } 
 
                LogStatus((int) ActivityLogging.ActivitySource.System, (int) ActivityLogging.EventType.UploadEnterpriseGroupsSuccess,  
                    (int) ActivityLogging.EventTarget.Purchases_Upload, fileName, guid, fileName, fileStream); 
            } 
            catch (Exception exception) 
            { 
                LogStatus((int)ActivityLogging.ActivitySource.System, (int)ActivityLogging.EventType.UploadEnterpriseGroupsFailed, 
                    (int)ActivityLogging.EventTarget.Purchases_Upload, fileName, guid, "", null, exception.Message); 
 
                throw; 
            } 
 
            m_batchProcessService.Create(BatchProcessExecutionType.EnterpriseGroupImport, guid, new { FileName = fileName });
        }

        /// <summary>
        /// Same staging, schema and queuing order as ImportEnterpriseGroups, with the
        /// user-assignment template and sheet name User Assignment.
        /// </summary>
        public void ImportUserAssignment(Stream fileStream, string fileName)
        {
            Guid guid = Guid.NewGuid();
            try
            {
                LogStatus((int)ActivityLogging.ActivitySource.System, (int)ActivityLogging.EventType.UploadUserAssignmentFile,
                    (int)ActivityLogging.EventTarget.Purchases_Upload, fileName, guid);

                // SaveFilesToDisk returns the Guid it was given when that is non-empty, so this
                // assignment keeps the same value.
                guid = SaveFilesToDisk(fileStream, fileName, USER_ASSIGNMENT_CONFIG_RESOURCE, "User Assignment", null, guid: guid);

                if (IsCSVImport(fileName))
                {
                    CreateSchemaFileForUserAssignmentImport(guid);
                }

                LogStatus((int)ActivityLogging.ActivitySource.System, (int)ActivityLogging.EventType.UploadUserAssignmentFileSuccess,
                          (int)ActivityLogging.EventTarget.Purchases_Upload,
                          fileName, guid, fileName, fileStream);
            }
            catch (Exception ex)
            {
                LogStatus((int)ActivityLogging.ActivitySource.System, (int)ActivityLogging.EventType.UploadUserAssignmentFileFailed,
                          (int)ActivityLogging.EventTarget.Purchases_Upload, fileName, guid, "", null, ex.Message);

                throw;
            }

            m_batchProcessService.Create(BatchProcessExecutionType.UserAssignmentImport, guid, new { FileName = fileName });
        }

        /// <summary>
        /// Queues the spreadsheet inventory import for a one-off upload already staged under this
        /// Guid, with the upload name in the Spreadsheet parameter.
        /// </summary>
        public void StartOneOffInventoryBatchProcess(Guid guid, string uploadName)
        {
            var parms = new Dictionary<string, object>();
            parms.Add("Spreadsheet", uploadName);
            m_batchProcessService.Create(BatchProcessExecutionType.InventoryImportSpreadsheet, guid, parms);
        }

        /// <summary>
        /// Gives an extension without the dot: XLSX maps to xlsx and each CSV variant, whatever its
        /// encoding, maps to csv. Any other format throws NotSupportedException.
        /// </summary>
        public string GetFileExtensionFromType(InventoryOneOffImportModel model)
        {
            if (model.SpreadsheetType == SpreadsheetFileFormat.XLSX)
            {
                return "xlsx";
            }
            else if (model.SpreadsheetType == SpreadsheetFileFormat.CSV || model.SpreadsheetType == SpreadsheetFileFormat.CSV_Unicode ||
                model.SpreadsheetType == SpreadsheetFileFormat.CSV_Arabic_Unicode ||
                model.SpreadsheetType == SpreadsheetFileFormat.CSV_Chinese_Unicode ||
                model.SpreadsheetType == SpreadsheetFileFormat.CSV_Japanese_Unicode)
            {
                return "csv";
            }

            throw new NotSupportedException(String.Format("Invalid one-off import model: {0}", model));
        }

        /// <summary>
        /// Writes one sheet of a one-off upload into the Guid's .oneoff folder under its type's
        /// base name, e.g. Computer with extension csv becomes &lt;guid&gt;.oneoff\Computer.csv,
        /// replacing an earlier file of that type. The saved path then drives the cleanup of stale
        /// sibling upload folders.
        /// </summary>
        public void ImportInventoryOneOff(Stream fileStream, string fileExtension, Guid guid, InventoryOneOffUploadType uploadType)
        {
            String type;
            if (_typeFilenameMap.TryGetValue(uploadType, out type))
            {
                String fileName = SaveInventoryOneOffFilesToDisk(fileStream, type + "." + fileExtension, type, guid);
                CleanupUnusedOneOffUploads(fileName);
            }
            else
            {
                logger.Warn("Could not find file extension for upload type '{0}'", uploadType);
            }
        }

        /// <summary>
        /// Logs a DataLoaderCompleted event on the one-off logger against a target named
        /// &lt;connectionName&gt;_&lt;connectionExID&gt;, with fixed file-name text, size NA and
        /// this machine's name, then flushes it.
        /// </summary>
        public void ActivityCompletedInventoryOneOffFiles(string connectionName, Guid connectionExID)
        {
            _ActivityLoggerOneOff.AssignSource((int)ActivityLogging.ActivitySource.Database, "Processing server");
            _ActivityLoggerOneOff.AssignTarget((int)ActivityLogging.EventTarget.DataLoaderConsole, "Processing server");

            _ActivityLoggerOneOff.LogEvent(
                new ActivityEventTarget((int)ActivityLogging.EventTarget.Operations_DataLoaderSchedule, string.Format("{0}_{1}", connectionName, connectionExID)),
                (int)ActivityLogging.EventType.DataLoaderCompleted,
                connectionExID,
                new EventReportParameter { EventParameterTypeID = (int)ActivityLogging.EventParameterTypeID.FileName, Value = "One-off inventory files." }, 
                new EventReportParameter { EventParameterTypeID = (int)ActivityLogging.EventParameterTypeID.FileSize, Value = "NA" },
                new EventReportParameter { EventParameterTypeID = (int)ActivityLogging.EventParameterTypeID.DataLoaderHostMachine, Value = Environment.MachineName });

            _ActivityLoggerOneOff.Flush();
        }

        /// <summary>
        /// Copies CSV template files (with headers) to disk for editing.
        /// </summary>
        public void CopyEmptyTemplateToDisk(Guid guid, string fileExtension)
        {
            // Templates sit in a Spreadsheet subfolder of the adapter studio templates path and
            // are named <prefix>.<fileExtension>, so fileExtension comes without a dot.
            String templateSourcePath = Path.Combine(SpreadsheetConnectionHelper.AdapterStudioTemplatesFolderPath, "Spreadsheet");
            // The destination is the plain Guid folder, not the .oneoff one, and it is not created
            // here; File.Copy needs it to exist already.
            String destinationDirectory = GetWorkingDirectory(guid);
            // Each copy is skipped when the file is already there, so edits from an earlier call
            // survive a second one.
            CopyDefaultCsvFile(CSV_ACCESS_DATA_IMPORT_FILENAME, fileExtension, templateSourcePath, destinationDirectory);
            CopyDefaultCsvFile(CSV_INSTALLER_DATA_IMPORT_FILENAME, fileExtension, templateSourcePath, destinationDirectory);
            CopyDefaultCsvFile(CSV_FILE_DATA_IMPORT_FILENAME, fileExtension, templateSourcePath, destinationDirectory);
            CopyDefaultCsvFile(CSV_WMI_DATA_IMPORT_FILENAME, fileExtension, templateSourcePath, destinationDirectory);
            CopyDefaultCsvFile(CSV_REMOTEACCESSFILE_IMPORT_FILENAME, fileExtension, templateSourcePath, destinationDirectory);
            CopyDefaultCsvFile(CSV_REMOTEACCESSINSTALLER_IMPORT_FILENAME, fileExtension, templateSourcePath, destinationDirectory);
            CopyDefaultCsvFile(CSV_ORACLE_DATA_IMPORT_FILENAME, fileExtension, templateSourcePath, destinationDirectory);
            CopyDefaultCsvFile(CSV_VMPOOL_DATA_IMPORT_FILENAME, fileExtension, templateSourcePath, destinationDirectory);
            CopyDefaultCsvFile(CSV_CLUSTER_DATA_IMPORT_FILENAME, fileExtension, templateSourcePath, destinationDirectory);
            CopyDefaultCsvFile(CSV_CLUSTERGROUP_DATA_IMPORT_FILENAME, fileExtension, templateSourcePath, destinationDirectory);
            CopyDefaultCsvFile(CSV_CLUSTERHOSTAFFINITYRULE_DATA_IMPORT_FILENAME, fileExtension, templateSourcePath, destinationDirectory);
        }

        /// <summary>
        /// Returns the working folder for the Guid, creating it when missing; repeated calls with
        /// the same arguments return the same path and leave existing files in place.
        /// </summary>
        public string CreateWorkingDirectory(Guid guid, bool isOneOffInventoryUpload = false)
        {
            string workingDirectory = GetWorkingDirectory(guid, isOneOffInventoryUpload); 
 
            if (!System.IO.Directory.Exists(workingDirectory)) 
            { 
                System.IO.Directory.CreateDirectory(workingDirectory); 
            } 
 
            return workingDirectory; 
        }

        /// <summary>
        /// Resolves the configured import directory: a value starting with / is mapped under the
        /// web app's ~/App_Data (e.g. /Imports becomes &lt;app&gt;\App_Data\Imports), a rooted path
        /// is used as is, and anything else throws. The Guid in its default hyphenated form, plus
        /// .oneoff for one-off uploads, is appended as the folder name.
        /// </summary>
        protected string GetWorkingDirectory(Guid guid, bool isOneOffInventoryUpload = false)
        {
            string tempDirectory = (string)ComplianceConf.ComplianceDataImportDirectory;
            string workingDirectory;

            // Current Web UI implementation tries to save into the absolute path, this could be modified to be relative to the webui as is designed
            // or the Web UI implementation could return an absolute path relative to the CMUI (but bypass for it's use of the configration)
            if (tempDirectory.StartsWith(@"/"))
            {
                // Needs a current HTTP request; outside one HttpContext.Current is null and this
                // line throws.
                workingDirectory = HttpContext.Current.Server.MapPath(@"~/App_Data" + tempDirectory);
            }
            else if (Path.IsPathRooted(tempDirectory))
            {
                workingDirectory = tempDirectory;
            }
            else
            {
                throw new Exception(string.Format("The path '{0}' is not a valid absolute path.", tempDirectory));
            }

            var tempId = guid.ToString();
            if (isOneOffInventoryUpload)
            {
                tempId = tempId + OneOffUploadsFolderSuffix;
            }
            workingDirectory = Path.Combine(workingDirectory, tempId);
            return workingDirectory;
        }

        /// <summary>
        /// Stores the model's .oneoff working folder on the model before persisting it; returns
        /// true whenever Save does not throw.
        /// </summary>
        public bool SaveUploadConnection(InventoryOneOffImportModel model)
        {
            model.ConnectionFolder = GetWorkingDirectory(model.ConnectionExID, true);
            m_persistence.Save(model);
            return true;
        }

        /// <summary>
        /// Writes one activity event keyed by guid and flushes the logger. A non-empty error
        /// records only ErrorMessage; otherwise a non-empty fileName records file name, readable
        /// size (blank without a stream) and result message; otherwise only the current user name
        /// is recorded. targetName serves as both the source name and the target name.
        /// </summary>
        private void LogStatus(int actvitySourceID, int eventTypeId, int targetId, string targetName, Guid guid,
            string fileName = "", Stream fileStream = null, string error = null, string resultMessage = null)
        {
            _ActivityLogger.AssignSource(actvitySourceID, targetName);
            
            if (String.IsNullOrEmpty(error))
            {
                if (!String.IsNullOrEmpty(fileName))
                {
                    _ActivityLogger.LogEvent(new ActivityEventTarget(targetId, targetName), eventTypeId, guid,
                        new EventReportParameter {EventParameterTypeID = (int) ActivityLogging.EventParameterTypeID.FileName, Value = fileName},
                        new EventReportParameter {EventParameterTypeID = (int) ActivityLogging.EventParameterTypeID.FileSize, Value = fileStream == null ? "" : Conversion.ConvertFileSizeIntoRedableFormat(fileStream.Length)},
                        new EventReportParameter { EventParameterTypeID = (int)ActivityLogging.EventParameterTypeID.ResultMessage, Value = resultMessage == null ? "" : resultMessage });
                }
                else
                {
                    _ActivityLogger.LogEvent(new ActivityEventTarget(targetId, targetName), eventTypeId, guid,
                        new EventReportParameter { EventParameterTypeID = (int)ActivityLogging.EventParameterTypeID.UserName, Value = ComplianceIdentity.UserName });
                }
            }
            else
            {
                _ActivityLogger.LogEvent(new ActivityEventTarget(targetId, targetName), eventTypeId, guid,
                    new EventReportParameter {EventParameterTypeID = (int) ActivityLogging.EventParameterTypeID.ErrorMessage, Value = error});
            }

            _ActivityLogger.Flush();
        }

        /// <summary>
        /// Ensures the Guid's .oneoff folder exists, writes the sheet there and returns its full
        /// path.
        /// </summary>
        private string SaveInventoryOneOffFilesToDisk(Stream fileStream, string sourceFileName, String outputfilename, Guid guid)
        {
            String workingDirectory = CreateWorkingDirectory(guid, true);
            return WriteFileToDisk(fileStream, sourceFileName, workingDirectory, outputfilename);
        }

        /// <summary>
        /// Deletes unused CSV files from previous one-off uploads after a given period of time. 
        /// Exception is the session we are currently working with having its CSV folder still in the folder.
        /// </summary>
        /// <param name="currentUpload">the file saved by the current upload</param>
        private void CleanupUnusedOneOffUploads(String currentUpload)
        {
            String activeFolder = Path.GetDirectoryName(currentUpload);
            // Reads the session-state section of this application's web.config outside the try, so
            // a failure here reaches ImportInventoryOneOff. The keep time is twice the session
            // timeout, e.g. 20 minutes keeps unused folders for 40 minutes after their last
            // access.
            System.Configuration.Configuration webConfig = WebConfigurationManager.OpenWebConfiguration(HostingEnvironment.ApplicationVirtualPath);
            SessionStateSection sessionState = (SessionStateSection)webConfig.GetSection("system.web/sessionState");

            // 2x session timeout = NumberOfMinutesToKeepTempCsvFiles
            double NumberOfMinutesToKeepTempCsvFiles = 2f * sessionState.Timeout.TotalMinutes;

            try
            {
                // See if we have active one-off upload sessions that are available
                var activeConnections = DatabaseLayer.ComplianceConnection.GetAllByConnectionTypeID((int)ConnectionType.CustomerDataSchedule);
                // Folders of CustomerDataSchedule connections count as in use and are kept
                // regardless of age.
                List<string> activeSessions = activeConnections.Select(c => GetWorkingDirectory(c.ConnectionExID, true)).ToList();
                
                // Get every filesystem folder where we saved a spreadsheet extracted to CSV
                var parentDirectory = Directory.GetParent(activeFolder);
                // Only direct children of the shared parent whose names end in .oneoff are
                // candidates, so the plain Guid folders of other imports are never touched.
                var folders = parentDirectory.EnumerateDirectories(String.Format("*{0}", OneOffUploadsFolderSuffix), SearchOption.TopDirectoryOnly);
                var folderCleanup = new List<DirectoryInfo>();

                foreach (var directoryInfo in folders)
                {
                    // Skip still active session
                    if (String.Equals(activeFolder, directoryInfo.FullName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        continue;
                    }

                    // Skip folders that are related to active logical connections
                    if (activeSessions.Any(d => String.Equals(d, directoryInfo.FullName, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        continue;
                    }

                    // Age is measured from the folder's last access time rather than its creation,
                    // so recently read folders are kept.
                    TimeSpan spanSinceLastAccess = (DateTime.Now.ToLocalTime() - directoryInfo.LastAccessTime);
                    if (spanSinceLastAccess.TotalMinutes > NumberOfMinutesToKeepTempCsvFiles)
                    {
                        folderCleanup.Add(directoryInfo);
                    }
                }

                // Deletion is recursive; if one delete throws, the catch below ends the cleanup
                // and the remaining folders wait for a later upload.
                foreach (var folder in folderCleanup)
                {
                    Directory.Delete(folder.FullName, true);
                    logger.Info("Unused one-off upload is deleted: {0}", folder.FullName);
                }
            }
            catch (Exception ex)
            {
                // Cleanup failures are logged at Info and swallowed so they never fail the upload
                // that triggered them.
                logger.Info(ex, "Failed to clean unused one-off uploads. Normally this shouldn't worry you unless huge disk consumption is observed.");
            }
        }

        /// <summary>
        /// Copies a template to the working directory, if the user didn't previously edited it.
        /// (First time files will be copied to disk)
        /// </summary>
        private static void CopyDefaultCsvFile(String fileNamePrefix, String fileExtension, String sourcePath, String targetPath)
        {
            // Builds e.g. AccessEvidence.csv for both the source and the destination folder.
            String fileName = fileNamePrefix + "." + fileExtension;
            String sourceFile = Path.Combine(sourcePath, fileName);
            String destFile = Path.Combine(targetPath, fileName);
            CopyTemplateIfNotExists(sourceFile, destFile);
        }

        private static void CopyTemplateIfNotExists(string sourceFile, string destFile)
        {
            logger.Debug("Debug. check if installerevidence destfile {0} exists?", destFile);
            // Skipping existing files keeps a copy the user already edited.
            if (!File.Exists(destFile))
            {
                logger.Debug("Debug. installerevidence destfile {0} does not exist", destFile);
                File.Copy(sourceFile, destFile, true);
            }
        }

        /// <summary>
        /// Creates the Guid folder, writes the upload as source.&lt;ext&gt; and writes mgsbi.xml
        /// from the embedded template pointing at that file. An empty Guid is replaced by a new
        /// one, and the Guid used is returned so callers can key the batch task with it.
        /// </summary>
        private Guid SaveFilesToDisk(Stream fileStream, string fileName, string configurationFileResourceName, string excelSheetName,
            string[] dateFields, Action<XmlDocument> additionalXMLTransform = null, Guid guid = default(Guid))
        {
            if (guid == default(Guid))
            {
                guid = Guid.NewGuid();
            }

            string workingDirectory = CreateWorkingDirectory(guid);

            // The full path of the written file is what the configuration's connection string and
            // query are built from.
            string outputExcelFilePath = WriteFileToDisk(fileStream, fileName, workingDirectory, BUSINESS_DATA_IMPORT_FILENAME);
            WriteConfigurationFile(guid, workingDirectory, configurationFileResourceName, outputExcelFilePath, excelSheetName, 
                additionalXMLTransform, dateFields);

            return guid;
        }

        /// <summary>
        /// Copies the stream from its current position into
        /// &lt;workingDirectory&gt;\&lt;outputFileName&gt;&lt;ext&gt;, where ext comes from
        /// sourceFileName and is cut to five characters including the dot: .xlsx stays, .config
        /// becomes .conf, and a name without extension gives none. An existing file of that name is
        /// replaced, and the full path is returned.
        /// </summary>
        private string WriteFileToDisk(Stream fileStream, string sourceFileName, string workingDirectory, String outputFileName)
        {
            var extention = Path.GetExtension(sourceFileName);
            if (extention.Length > 5)
            {
                extention = extention.Substring(0, 5);
            }
            var fullPath = Path.Combine(workingDirectory, outputFileName + extention);
            using (var outStream = new FileStream(fullPath, FileMode.Create, FileAccess.Write, FileShare.Read))
            {
                fileStream.CopyTo(outStream);
            }

            return fullPath;
        }

        /// <summary>
        /// Fills the template with import type, connection and query, then name and signature,
        /// applies the caller's transform and writes the result as mgsbi.xml. The transform runs
        /// after the [ImportTableName] placeholders are replaced, so text it writes is not
        /// substituted.
        /// </summary>
        private string WriteConfigurationFile(Guid guid, string workingDirectory, string configurationFileResource,
            string fileName, string excelSheetName, Action<XmlDocument> additionalXMLTransform = null, string[] dateFields = null)
        {
            string configFilename = Path.Combine(workingDirectory, CONFIG_FILE_OUTPUT_NAME);
            using (Stream configurationStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(configurationFileResource))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(configurationStream);

                SetImportType(doc, fileName, excelSheetName, dateFields);
                SetImportName(doc, guid);
                SetSignature(doc);

                if(additionalXMLTransform != null) additionalXMLTransform(doc);

                // Only the IBMPassportAdvantage template gets its FileName attribute set, here to
                // the full path of the saved upload.
                if (configurationFileResource.Equals(IBMPASSPORTADVANTAGE_CONFIG_RESOURCE))
                {
                    SetFilename(doc, fileName);
                }

                using (Stream outStream = new FileStream(configFilename, FileMode.Create, FileAccess.Write, FileShare.Read))
                {
                    using (XmlTextWriter writer = new XmlTextWriter(outStream, Encoding.UTF8))
                    {
                        doc.WriteTo(writer);
                    }
                }
            }

            return configFilename;
        }

        /// <summary>
        /// This and the setters below expect /root/Imports/Import with the named attribute in the
        /// template; a missing node or attribute throws NullReferenceException.
        /// </summary>
        private void SetFilename(XmlDocument doc, string fileName)
        {
            var importNode = doc.SelectSingleNode("/root/Imports/Import");
            importNode.Attributes["FileName"].Value = fileName;
        }

        private void SetSignature(XmlDocument doc)
        {
            var importNode = doc.SelectSingleNode("/root/Imports/Import");
            // Signs the import with the current compliance user name.
            importNode.Attributes["signature"].Value = ComplianceIdentity.UserName;
        }

        private void SetImportName(XmlDocument doc, Guid guid)
        {
            // The N format gives 32 hex digits without hyphens, so the name is Import_ followed by
            // them and the table name is ECMImport_Import_ followed by them.
            string name = string.Format("Import_{0}", guid.ToString("N"));

            XmlNode importNode = doc.SelectSingleNode("/root/Imports/Import");
            importNode.Attributes["Name"].Value = name;

            string tableName = string.Format("ECMImport_{0}", name);

            // Each Custom object's Query has the placeholder [ImportTableName] replaced by that
            // table name; queries without it stay as they are.
            XmlNodeList customObjNodes = doc.SelectNodes("/root/Imports/Import/Object[@Type='Custom']");
            foreach (XmlNode node in customObjNodes)
            {
                node.Attributes["Query"].Value = node.Attributes["Query"].Value.Replace("[ImportTableName]", tableName);
            }
        }

        /// <summary>
        /// Picks import type, connection string and query from the saved file's extension, ignoring
        /// case. A blank fileName leaves the node untouched; an extension other than .xls, .xlsx or
        /// .csv throws NotSupportedException.
        /// </summary>
        private void SetImportType(XmlDocument doc, string fileName, string excelSheetName, string[] dateFields)
        {
            XmlNode importNode = doc.SelectSingleNode("/root/Imports/Import");

            if(!string.IsNullOrWhiteSpace(fileName))
            {
                string type = string.Empty;
                string connectionString = string.Empty;
                string query = string.Empty;

                string extension = Path.GetExtension(fileName);

                string formattedDateFields = string.Empty;
                //add any additional date formating strings
                if (dateFields != null)
                {
                    foreach (string field in dateFields)
                    {
                        // E.g. dateFields holding Date appends , FORMAT([Date], 'yyyy/MM/dd') AS
                        // Date_Formatted after select *.
                        formattedDateFields += string.Format(", FORMAT([{0}], 'yyyy/MM/dd') AS {0}_Formatted", field);
                    }
                }

                switch (extension.ToLower())
                {
                    case ".xls":
                        type = "EXCEL";
                        // Excel connection strings name only the file, not its folder, while the
                        // CSV one uses the folder as Data Source and the file as the table.
                        connectionString = string.Format("Provider=Microsoft.ACE.OLEDB.12.0;Data Source={0};Extended Properties=Excel 8.0;Persist Security Info=False", Path.GetFileName(fileName));
                        // Reads the named sheet, e.g. select *, FORMAT([Date], 'yyyy/MM/dd') AS
                        // Date_Formatted from [Purchase Orders$].
                        query = string.Format("select *{1} from [{0}$]", excelSheetName, formattedDateFields);
                        break;
                    case ".xlsx":
                        type = "EXCEL";
                        connectionString = String.Format("Provider=Microsoft.ACE.OLEDB.12.0;Data Source={0};Extended Properties='Excel 12.0;HDR=YES;IMEX=1'", Path.GetFileName(fileName));
                        query = string.Format("select *{1} from [{0}$]", excelSheetName, formattedDateFields);
                        break;
                    case BUSINESS_DATA_IMPORT_CSV_EXTENSION:
                        type = "CSV";
                        connectionString = string.Format("Provider=Microsoft.ACE.OLEDB.12.0;Data Source={0};Extended Properties='text;HDR=Yes;FMT=CSVDelimited'", Path.GetDirectoryName(fileName));
                        // The CSV query adds no date columns; the ACE text driver takes column
                        // types and date format from the schema.ini in the same folder.
                        query = string.Format("select * from [{0}]", Path.GetFileName(fileName));
                        break;

                    default:
                        throw new NotSupportedException(string.Format("Import type unsupported: {0}", extension.ToLower()));
                }

                importNode.Attributes["Type"].Value = type;
                importNode.Attributes["ConnectionString"].Value = connectionString;
                importNode.Attributes["Query"].Value = query;
            }
        }

        /// <summary>
        /// Keys are lower-cased because CreateSchemaFileForImport matches headers by their
        /// lower-cased form; headers not listed default to Text. Several columns here are DateTime,
        /// and the date scan uses the first of them found in the header.
        /// </summary>
        private void CreateSchemaFileForPurchaseOrderImport(Guid guid)
        {
            var columnTypes = new Dictionary<string, string>();
            columnTypes.Add("PO Number".ToLower(), "Text");
            columnTypes.Add("PO Line Number".ToLower(), "Long");
            columnTypes.Add("Description".ToLower(), "Text");
            columnTypes.Add("Date".ToLower(), "DateTime");
            columnTypes.Add("Qty".ToLower(), "Long");
            columnTypes.Add("Qty Per Unit".ToLower(), "Long");
            columnTypes.Add("Unit Price".ToLower(), "Double");
            columnTypes.Add("SKU".ToLower(), "Text");
            columnTypes.Add("Invoice Number".ToLower(), "Text");
            columnTypes.Add("Invoice Date".ToLower(), "DateTime");
            columnTypes.Add("Maintenance".ToLower(), "Text");
            columnTypes.Add("Agreement Date".ToLower(), "DateTime");
            columnTypes.Add("Effective Date".ToLower(), "DateTime");
            columnTypes.Add("Expiry Date".ToLower(), "DateTime");
            columnTypes.Add("Contract Number".ToLower(), "Text");
            columnTypes.Add("Publisher".ToLower(), "Text");
            columnTypes.Add("Vendor".ToLower(), "Text");
            columnTypes.Add("Location".ToLower(), "Text");
            columnTypes.Add("Cost Center".ToLower(), "Text");
            columnTypes.Add("Corporate Unit".ToLower(), "Text");
			columnTypes.Add("Purchase Type".ToLower(), "Text");

            CreateSchemaFileForImport(guid, columnTypes);
        }

        /// <summary>
        /// No column here is DateTime, so no date scan runs and DateTimeFormat falls back to the
        /// thread culture. The header is taken from row 8.
        /// </summary>
        private void CreateSchemaFileForIBMPurchaseOrderImport(Guid guid)
        {
            var columnTypes = new Dictionary<string, string>();
            columnTypes.Add("Sales order date".ToLower(), "Text");
            columnTypes.Add("Part number".ToLower(), "Text");
            columnTypes.Add("Part description".ToLower(), "Text");
            columnTypes.Add("Coverage dates".ToLower(), "Text");
            columnTypes.Add("PID".ToLower(), "Text");
            columnTypes.Add("Quantity".ToLower(), "Long");
            columnTypes.Add("Points".ToLower(), "Double");
            columnTypes.Add("Renewal".ToLower(), "Text");
            columnTypes.Add("Price level".ToLower(), "Text");
            columnTypes.Add("Sales order number".ToLower(), "Text");
            columnTypes.Add("Agreement number".ToLower(), "Text");
            columnTypes.Add("Site number".ToLower(), "Text");
            columnTypes.Add("Order type".ToLower(), "Text");
            columnTypes.Add("Customer PO number".ToLower(), "Text");
            columnTypes.Add("Reseller".ToLower(), "Text");
            columnTypes.Add("Site".ToLower(), "Text");
            columnTypes.Add("Processor vendor".ToLower(), "Text");
            columnTypes.Add("Processor brand".ToLower(), "Text");
            columnTypes.Add("Processor description".ToLower(), "Text");
            columnTypes.Add("Processor quantity".ToLower(), "Long");
            columnTypes.Add("VUs per processor".ToLower(), "Long");
            columnTypes.Add("Total VU".ToLower(), "Long");
            columnTypes.Add("PVU QTY change description".ToLower(), "Text");

            CreateSchemaFileForImport(guid, columnTypes, headerRowNumber: 8);
        }

        /// <summary>
        /// Only three columns are typed, all as Text, the same type unlisted headers get.
        /// </summary>
        private void CreateSchemaFileForEnterpriseGroupsImport(Guid guid)
        {
            var columnTypes = new Dictionary<string, string>();
            columnTypes.Add("Name".ToLower(), "Text");
            columnTypes.Add("Parent Path".ToLower(), "Text");
            columnTypes.Add("Description".ToLower(), "Text");

            CreateSchemaFileForImport(guid, columnTypes);
        }

        private void CreateSchemaFileForUserAssignmentImport(Guid guid)
        {
            var columnTypes = new Dictionary<string, string>();
            columnTypes.Add("User Name".ToLower(), "Text");
            columnTypes.Add("Employee number".ToLower(), "Text");
            columnTypes.Add("Email".ToLower(), "Text");
            columnTypes.Add("Domain".ToLower(), "Text");
            columnTypes.Add("Location".ToLower(), "Text");
            columnTypes.Add("Cost Center".ToLower(), "Text");
            columnTypes.Add("Corporate Unit".ToLower(), "Text");

            CreateSchemaFileForImport(guid, columnTypes);
        }

        /// <summary>
        /// Writes schema.ini for the ACE text driver next to source.csv: a section named after the
        /// data file, header and delimiter settings, one DateTimeFormat line, then one ColN line
        /// per header. It opens source.csv, so SaveFilesToDisk must already have written it.
        /// </summary>
        private void CreateSchemaFileForImport(Guid guid, Dictionary<string, string> columnTypes, int headerRowNumber = 1)
        {
            string workingDirectory = CreateWorkingDirectory(guid);

            // The schema is built in memory and written to disk only after the header and date
            // scan are done.
            using (var schemaStream = new MemoryStream())
            {
                using (var schemaFile = new StreamWriter(schemaStream))
                {
                    // The section name is always source.csv, the name WriteFileToDisk gives a CSV
                    // upload staged by SaveFilesToDisk.
                    string dataFileName = BUSINESS_DATA_IMPORT_FILENAME + BUSINESS_DATA_IMPORT_CSV_EXTENSION;

                    // The first lines read [source.csv], ColNameHeader=True and
                    // Format=CSVDelimited.
                    schemaFile.WriteLine("[" + dataFileName + "]");
                    schemaFile.WriteLine("ColNameHeader=True");
                    schemaFile.WriteLine("Format=CSVDelimited");

                    using (var dataStream = new FileStream(Path.Combine(workingDirectory, dataFileName), FileMode.Open,
                                                           FileAccess.Read, FileShare.Read))
                    {
                        using (CsvReader reader = new CsvReader(dataStream))
                        {
                            HeaderRecord header = null;

                            // Skips headerRowNumber - 1 records and then reads the header, e.g. 8
                            // skips rows 1 to 7 and takes row 8.
                            for (int i = 1; i <= headerRowNumber; i++)
                            {
                                if (i < headerRowNumber)
                                {
                                    reader.SkipRecord();
                                }
                                else
                                {
                                    header = reader.ReadHeaderRecord();
                                    break;
                                }
                            }

                            //ignore Date format reading US non-US and check for mixtures
                            bool foundDateFormat = false;
                            // Finds the first DateTime column and scans data rows from the
                            // reader's current position until one value settles the format; the
                            // outer break means no later DateTime column is examined.
                            for (int i = 0; i < header.Count; i++)
                            {
                                string lowerHeader = header[i].Trim().Trim('"');
                                string fieldType = "Text";
                                if (columnTypes.ContainsKey(lowerHeader.ToLower()))
                                {
                                    fieldType = columnTypes[lowerHeader.ToLower()];
                                }
                                if (fieldType == "DateTime")
                                {
                                    // Scan through data rows to identify date format
                                    while (reader.HasMoreRecords)
                                    {
                                        DataRecord row = reader.ReadDataRecord();

                                        // Rows too short to have this column, and blank values,
                                        // are passed over.
                                        if (row.Count >= (i + 1))
                                        {
                                            String parseString = row[i];
                                            if (!string.IsNullOrWhiteSpace(parseString))
                                            {
                                                string[] formatsMmDdYear = new string[]{"MM/dd/yyyy", "MM/d/yyyy", "M/dd/yyyy", "M/d/yyyy",
                                                                                        "MM/dd/yy", "MM/d/yy", "M/dd/yy", "M/d/yy",
                                                                                        "MM-dd-yyyy", "MM-d-yyyy", "M-dd-yyyy", "M-d-yyyy",
                                                                                        "MM-dd-yy", "MM-d-yy", "M-dd-yy", "M-d-yy"};

                                                string[] formatsDdMmYear = new string[]{"dd/MM/yyyy", "d/MM/yyyy", "dd/M/yyyy", "d/M/yyyy",
                                                                                        "dd/MM/yy", "d/MM/yy", "dd/M/yy", "d/M/yy",
                                                                                        "dd-MM-yyyy", "d-MM-yyyy", "dd-M-yyyy", "d-M-yyyy",
                                                                                        "dd-MM-yy", "d-MM-yy", "dd-M-yy", "d-M-yy"};

                                                string[] formatsDdMmYearDot = new string[]{"dd.MM.yyyy", "d.MM.yyyy", "dd.M.yyyy", "d.M.yyyy",
                                                                                        "dd.MM.yy", "d.MM.yy", "dd.M.yy", "d.M.yy"};

                                                string[] formatsYearMmDd = new string[]{"yyyy/MM/dd", "yyyy/MM/d", "yyyy/M/dd", "yyyy/M/d",
                                                                                        "yy/MM/dd", "yy/MM/d", "yy/M/dd", "yy/M/d",
                                                                                        "yyyy-MM-dd", "yyyy-MM-d", "yyyy-M-dd", "yyyy-M-d",
                                                                                        "yy-MM-dd", "yy-MM-d", "yy-M-dd", "yy-M-d"};
                                                
                                                DateTime dateTimeResult = new DateTime();
                                                // Each value is tried against all four format groups
                                                // and the results combined below: 13/05/2020 fits
                                                // only day-first, 05/13/2020 only month-first, and
                                                // 05/06/2020 fits both, so it decides nothing and
                                                // the next row is read.
                                                Boolean isMmDd = DateTime.TryParseExact(parseString, formatsMmDdYear, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dateTimeResult);
                                                Boolean isDdMm = DateTime.TryParseExact(parseString, formatsDdMmYear, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dateTimeResult);
                                                Boolean isDdMmDexDot = DateTime.TryParseExact(parseString, formatsDdMmYearDot, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dateTimeResult);
                                                Boolean isYearMmDd = DateTime.TryParseExact(parseString, formatsYearMmDd, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dateTimeResult);

                                                // The dotted form wins outright; year-first is
                                                // chosen only when neither month-first nor day-first
                                                // also parses; month-first only when day-first does
                                                // not; day-first only when month-first does not.
                                                // E.g. 2020-05-13 writes yyyy/MM/dd and 13.05.2020
                                                // writes dd.MM.yyyy.
                                                if (isDdMmDexDot)
                                                {
                                                    schemaFile.WriteLine("DateTimeFormat=" + "dd.MM.yyyy");
                                                    foundDateFormat = true;
                                                }
                                                else if (isYearMmDd && !isMmDd && !isDdMm)
                                                {
                                                    schemaFile.WriteLine("DateTimeFormat=" + "yyyy/MM/dd");
                                                    foundDateFormat = true;
                                                }
                                                else if (isMmDd && !isDdMm)
                                                {
                                                    schemaFile.WriteLine("DateTimeFormat=" + "M/d/yyyy");
                                                    foundDateFormat = true;
                                                }
                                                else if (!isMmDd)
                                                {
                                                    if (isDdMm)
                                                    {
                                                        schemaFile.WriteLine("DateTimeFormat=" + "dd/MM/yyyy");
                                                        foundDateFormat = true;
                                                    }
                                                }
                                            }
                                        }
                                        if (foundDateFormat)
                                        {
                                            break;
                                        }
                                    }
                                    break;
                                }
                            }

                            // With no DateTime column, no data rows or only ambiguous values, the
                            // current thread culture's short date pattern is written, so the
                            // result then depends on the server culture.
                            if (!foundDateFormat)
                            {
                                schemaFile.WriteLine("DateTimeFormat=" + System.Threading.Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortDatePattern);
                            }


                            // Loop through Header row and set any matching fields to have a specific column type. Column types are explicity defined to avoid
                            // issues where CSV has leading rows full of blanks for a given column, therefore Jet Engine cannot determine what type it is.
                            // E.g. Serial Number on a Computer import.

                            for (int i = 0; i < header.Count; i++)
                            {
                                string lowerHeader = header[i].Trim().Trim('"');
                                string fieldType = "Text";
                                if (columnTypes.ContainsKey(lowerHeader.ToLower()))
                                {
                                    fieldType = columnTypes[lowerHeader.ToLower()];
                                }
                                // Writes e.g. Col7="Unit Price" Double; the name keeps its
                                // original case and is only trimmed of spaces and double quotes,
                                // while the type lookup uses its lower-cased form.
                                String row = "Col" + (i + 1) + "=\"" + lowerHeader + "\" " + fieldType;
                                schemaFile.WriteLine(row);
                            }
                        }
                    }

                    schemaFile.Flush();
                    // Rewinds the in-memory schema so WriteFileToDisk copies it from the start;
                    // base name schema plus the .ini taken from schema.ini gives schema.ini.
                    schemaStream.Position = 0;
                    WriteFileToDisk(schemaStream, "schema.ini", workingDirectory, "schema");
                }
            }
        }

        /// <summary>
        /// True only when the lower-cased extension is .csv, so PO.CSV counts and a name without
        /// extension does not.
        /// </summary>
        private bool IsCSVImport(string filename)
        {
            bool isCSV = false;

            if (Path.GetExtension(filename).ToLower() == BUSINESS_DATA_IMPORT_CSV_EXTENSION)
            {
                isCSV = true;
            }

            return isCSV;
        }

        /// <summary>
        /// Sets the status of one step of the task found by session Guid; a missing task or step is
        /// ignored.
        /// </summary>
        private void UpdateTaskExecutionStatusStepEventTypeStatus(Guid taskStatusSessionUID, int taskStepID, int eventTypeStatusID)
        {
            var taskStatus = DatabaseLayer.TaskExecutionStatus.GetBySessionUID(taskStatusSessionUID);
            if (taskStatus != null)
            {
                var taskStatusStep = DatabaseLayer.Session.Query<TaskExecutionStatusStep>()
                                        .Where(t => t.TaskExecutionStatusID == taskStatus.TaskExecutionStatusID && t.TaskStepID == taskStepID)
                                        .FirstOrDefault();

                if (taskStatusStep != null)
                {
                    taskStatusStep.EventTypeStatusID = eventTypeStatusID;
                    DatabaseLayer.TaskExecutionStatusStep.Save(taskStatusStep);
                }
            }
        }

        /// <summary>
        /// Sets the task's overall status and its completion time in UTC; nothing happens when no
        /// task matches the Guid.
        /// </summary>
        private void UpdateTaskExecutionStatusEventTypeStatus(Guid taskStatusSessionUID, int eventTypeStatusID)
        {
            var taskStatus = DatabaseLayer.TaskExecutionStatus.GetBySessionUID(taskStatusSessionUID);
            if (taskStatus != null)
            {
                taskStatus.EventTypeStatusID = eventTypeStatusID;
                taskStatus.DateCompleted = DateTime.Now.ToUniversalTime();
                DatabaseLayer.TaskExecutionStatus.Save(taskStatus);
            }
        }

        /// <summary>
        /// Save Data Import log files to database for the relevant step and task.
        /// </summary>
        private void SaveLogFileToDatabase(int taskStepID, Guid sessionUId, string logFileDirectory, string zippedFileName)
        {
            // The zip is named from the pattern, e.g. {0}_{1}.zip gives <yyyyMMddhhmm>_<guid>.zip,
            // and is placed inside the log folder itself; nothing is saved when that folder does
            // not exist.
            var fullPath = Path.Combine(LoggingConfigurator.LoggingConfigPath, logFileDirectory);
            var zippedFileFullName = string.Format(zippedFileName, DateTime.Now.ToString("yyyyMMddhhmm"), sessionUId.ToString());
            var mgfullPath = Path.Combine(fullPath, zippedFileFullName);

            if (Directory.Exists(fullPath))
            {
                // The package is generated in place, then its path is stored against the session
                // Guid for this single step ID.
                PackageGenerator packageGenerator = new PackageGenerator(fullPath, zippedFileFullName, null);
                packageGenerator.GeneratePackage(fullPath, false);

                ServerLogFileCreator logfileCreator = new ServerLogFileCreator(DatabaseLayer);
                logfileCreator.steps = new[] { taskStepID }.ToList();

                logfileCreator.SaveLogFile(sessionUId, mgfullPath);
            }
        }

        /// <summary>
        /// Returns the execution for messageID only when its deserialized raw message marks it as a
        /// deployment test, so ordinary imports looked up this way give null.
        /// </summary>
        private BatchProcessExecution GetValidBatchProcessExecution(Guid messageID)
        {
            BatchProcessExecution batchProcessExecution = null;

            var batchProcess = DatabaseLayer.BatchProcessExecution.GetByGUID(messageID);
            if (batchProcess != null)
            {
                var serializer = new MessageSerializer<BatchProcessMessage>(); 
                var batchProcessMessage = serializer.Deserialize(batchProcess.RawMessage);

                if (TaskPropertyNames.IsTrue(batchProcessMessage["DeploymentTest"], false))
                {
                    batchProcessExecution = batchProcess;
                }
            }

            return batchProcessExecution;
        }

        #region Implementation of IDisposable
        public void Dispose()
        {
            Dispose(true);
            // This object will be cleaned up by the Dispose method.
            // Therefore, you should call GC.SupressFinalize to
            // take this object off the finalization queue
            // and prevent finalization code for this object
            // from executing a second time.
            GC.SuppressFinalize(this);
        }

        // Dispose (bool disposing) executes in two distinct scenarios.
        // If disposing equals true, the method has been called directly
        // or indirectly by a user's code. Managed and unmanaged resources
        // can be disposed.
        // If disposing equals false, the method has been called by the
        // runtime from inside the finalizer and you should not reference
        // other objects. Only unmanaged resources can be disposed.
        public virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _ActivityLogger.Close();
            }

        }
        #endregion
    }
}
