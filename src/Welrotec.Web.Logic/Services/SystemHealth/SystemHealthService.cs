/*
 * Gathers the data behind the system health widgets. Most public methods read rows through the
 * Session, shape them into a widget model and, where a timestamp is set, convert it to the
 * operator's time zone through the settings service. Beacon totals come from the beacon service.
 * The inventory-settings flag comes from the administration tables on the database layer. The
 * snapshot connection test uses a ReportSnapshotManager built by an injected factory on each call.
 * All fields are readonly and set once in the constructor, so the methods need no particular call
 * order.
 */
using System;
using System.Linq;
using Welrotec.Broker.Connections;
using Welrotec.Web.Core;
using Welrotec.Web.Data.Models;
using Welrotec.Web.Data.ViewModels.SystemHealth;
using Welrotec.Web.Logic.Services.Beacons;
using Welrotec.Web.Logic.Services.SystemSettings;
using Welrotec.Web.Data.ViewModels;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using Welrotec.Web.Logic.Persistence;
using System.Collections.Generic;
using Welrotec.Web.Data.ViewModels.Beacons;
using GalveTix.Compliance.Database.API;

namespace Welrotec.Web.Logic.Services.SystemHealth
{
    using Beacon = GalveTix.Compliance.Database.API.Beacon;

    /// <summary>
    /// The SystemHealthService class contains the implementation of all of the services methods for the
    /// System Health logic layer.
    /// </summary>
    public class SystemHealthService : LogicServiceBase<ISystemHealthService>, ISystemHealthService
    {
        /// <summary>
        /// Source type value that GetInventoryDataFeeds hides from SaaS users.
        /// </summary>
        private const string c_FnmpDataWarehouse = "fnmpdatawarehouse";
        private readonly ISystemSettingsService m_SettingsService = null;
        private readonly IBeaconService beaconService;
        /// <summary>
        /// Invoked on every snapshot connection test, so each test gets its own manager.
        /// </summary>
        private readonly Func<ReportSnapshotManager> m_ReportSnapshotManagerFactory;

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public SystemHealthService(IComplianceDatabaseLayer databaseLayer, ISystemSettingsService settingsService, IBeaconService m_BeaconService, Func<ReportSnapshotManager> reportManagerFactory)
            : base(databaseLayer)
        {
            // Only the settings service is null-checked; the beacon service and factory are stored
            // as given and fail only when first used.
            Ensure.ArgumentNotNull("settingsService", settingsService);

            m_SettingsService = settingsService;
            beaconService = m_BeaconService;
            m_ReportSnapshotManagerFactory = reportManagerFactory;
        }

        public List<InventoryDataFeed> GetInventoryDataFeeds()
        {
            // For SaaS users the filter is added to the query before ToList, so excluded feeds are
            // never loaded.
            var inventoryData = Session.Query<InventoryDataFeed>();
            if (GalveTix.Compliance.ComplianceIdentity.IsSaasUser)
                inventoryData = inventoryData.Where(inventory => inventory.SourceTypeInternal != c_FnmpDataWarehouse);
            return inventoryData.ToList();
        }

        /// <summary>
        /// Get license reconcile status.
        /// </summary>
        public LicenseReconcileHealthStatusModel GetLicenseReconcile()
        {
            // Returns null when no status row exists; the time conversion is then skipped.
            var licenseReconcileStatus = Session.Query<LicenseReconcileHealthStatusModel>().Select(m => m).FirstOrDefault();
            if (licenseReconcileStatus != null && licenseReconcileStatus.LastSuccessful != null)
                licenseReconcileStatus.LastSuccessful = m_SettingsService.ConvertToOperatorTimeZoneFromUTC(licenseReconcileStatus.LastSuccessful.Value);
            return licenseReconcileStatus;
        }

        /// <summary>
        /// Get the beacon status.
        /// </summary>
        public BeaconStatusWidgetModel GetBeaconStatus()
        {
            var model = new BeaconStatusWidgetModel();
            // FirstOrDefault yields 0 when no beacon rows exist, which leaves the model at its
            // defaults with BeaconsConfigured unset.
            var beaconCount = Session.Query<Beacon>().Select(b => b.BeaconID).FirstOrDefault();
            if (beaconCount > 0)
            {
                model.BeaconsConfigured = true;
                model.BeaconIssues = Session.Query<BeaconIssueListModel>().ToList();                

                var allBeaconModels = beaconService.GetAllBeacons();
                // Only positive connection counts are summed, so beacons with zero or negative
                // values add nothing; for example, counts 2, 0 and 3 give 5.
                model.CheckBeaconConnectionCount = allBeaconModels
                    .Where(b => b.CheckBeaconConnectionCount > 0)
                    .Sum(b => b.CheckBeaconConnectionCount);
                model.TotalBeacons = beaconService.GetAllBeacons().Count();

                // The pending-upload totals and oldest-pending time come from one aggregate call
                // covering all beacons.
                var BeaconPropertyValues = beaconService.GetBeaconPropertyValuesForAllBeacons();
                model.TotalFilesPendingUpload = BeaconPropertyValues.TotalFilesWaiting;
                model.TotalDataPendingUpload = BeaconPropertyValues.TotalFileSize;
                // The oldest pending value is turned into display text by the tree edit model's
                // helper.
                model.OldestPendingUpload = AllBeaconsTreeEditModel.GetBeaconWaitingTimeDescription(BeaconPropertyValues.OldestPending);
            }
            return model;
        }

        /// <summary>
        /// Get FNMEA agent report log rotation status.
        /// </summary>
        public FNMEAAgentReportLogRotationWidgetModel GetFNMEAAgentReportLogRotationStatus()
        {
            var model = new FNMEAAgentReportLogRotationWidgetModel();
            model.StatusList = Session.Query<FNMEAAgentWidgetReportLogRotationStatusListModel>().ToList();

            // True only when at least one log rotation status row was returned.
            model.FNMEAAgentsConfigured = model.StatusList != null && model.StatusList.Count > 0;
            return model;
        }

        /// <summary>
        /// Get ARL Health Status Page
        /// </summary>
        public ARLWidgetModel GetARLHealthStatus()
        {
            // Stays null when no ARL status row exists, and callers receive null.
            ARLWidgetModel model = null;
            int revision = 1;

            if (Session.Query<ARLStatusWidgetModel>().ToList().FirstOrDefault() != null)
            {
                model = new ARLWidgetModel();
                var arlDetails = Session.Query<ARLStatusWidgetModel>().ToList().FirstOrDefault();
                model.SoftwareRecognitionImportID = arlDetails.SoftwareRecognitionImportID;
                model.ARLVersion = arlDetails.ARLVersion.ToString();
                model.UpdateDate = arlDetails.UpdatedAt;
                model.IsSuccess = arlDetails.IsSuccess;
                model.IsNewInventorySettingsFileAvailable = IsNewInventorySettingsFileAvailable();
               
                if (model.IsNewInventorySettingsFileAvailable)
                {
                    // The count is set to the fixed value 1 whenever a newer settings file is
                    // reported.
                    model.NewInventorySettingsFileCount = revision;
                }
            }

            // The conversion runs after the model is built and treats the stored time as UTC.
            if (model != null && model.UpdateDate != null)
                model.UpdateDate = m_SettingsService.ConvertToOperatorTimeZoneFromUTC(model.UpdateDate.Value);
            return model;
        }

        /// <summary>
        /// Check if there's an updated inventory rule package available
        /// </summary>
        private bool IsNewInventorySettingsFileAvailable()
        {
            bool isNewInventorySettingsFileAvailable = false;

            // With no selection row, a default with option state 1 is used, so the check below
            // yields false.
            var configurationFileSelection = ((IAdministrationTables)DatabaseLayer).MasterConfigurationFileSelection.GetAll().FirstOrDefault() ?? new MasterConfigurationFileSelection { MasterConfigurationFileOptionStateID = 1 };
            // Picks the row with the highest Revision; with no version rows the comparison value
            // below becomes 0.
            var configurationFileCollection = ((IAdministrationTables)DatabaseLayer).MasterConfigurationFileVersions.GetAll().OrderByDescending(x => x.Revision).FirstOrDefault();
            int leastRevision = configurationFileCollection != null ? configurationFileCollection.Revision : 0;
            // A newer file is reported only for option state 3 when the selected revision is below
            // the newest stored one; for example, selected revision 4 against newest 6 gives true.
            if (configurationFileSelection.MasterConfigurationFileOptionStateID == 3 && configurationFileSelection.Revision < leastRevision)
                isNewInventorySettingsFileAvailable = true;

            return isNewInventorySettingsFileAvailable;
        }

        /// <summary>
        /// Gets the data for the PURL widget.
        /// </summary>
        public PURLWidgetModel GetPURLHealthStatus()
        {
            var widget = Session.Query<PURLWidgetModel>().FirstOrDefault();
            // Stored time is treated as UTC here, unlike the SKU widget below.
            if (widget != null && widget.UpdateDate != null)
                widget.UpdateDate = m_SettingsService.ConvertToOperatorTimeZoneFromUTC(widget.UpdateDate.Value);
            return widget;
        }

        /// <summary>
        /// Gets the data for the SKU widget.
        /// </summary>
        public SKUWidgetModel GetSKUHealthStatus()
        {
            var widget = Session.Query<SKUWidgetModel>().FirstOrDefault();
            if (widget != null && widget.UpdateDate != null)
                widget.UpdateDate = m_SettingsService.ConvertToOperatorTimeZoneFromLocal(widget.UpdateDate.Value);
            return widget;
        }

        /// <summary>
        /// Get the Business Data Inputs..
        /// </summary>
        public List<BusinessDataInputs> GetBusinessDataInputs()
        {
            var dataInputs = Session.Query<BusinessDataInputs>().ToList();
            return dataInputs;
        }

        /// <summary>
        /// Function to get web service account stats
        /// </summary>
        WebServiceAccountStatus DetermineWebServiceAccountStatus(int count, int limit)
        {
            WebServiceAccountStatus status = WebServiceAccountStatus.None;
            // A zero or negative count or limit leaves the status at None, which also avoids
            // dividing by zero.
            if (count > 0 && limit > 0)
            {
                // Example: 80 of 100 gives 0.8 and Warning; 100 of 100 gives Over; 50 of 100 gives
                // OK.
                float percentage = (float)count / (float)limit;
                if (percentage >= 1)
                {
                    status = WebServiceAccountStatus.Over;
                }
                else if (percentage >= 0.75)
                {
                    status = WebServiceAccountStatus.Warning;
                }
                else {
                    status = WebServiceAccountStatus.OK;
                }
            }
            return status;
        }

        /// <summary>
        /// Function to get web service account stats
        /// </summary>
        public WebServiceAccountWidgetModel GetWebServiceAccountStatus()
        {
            int dailyLimit = m_SettingsService.GetTenantWebServiceAPILimit();
            // Total accesses are summed across all API service accounts and compared against one
            // tenant-wide daily limit.
            var accessCount = Session.Query<APIServiceAccount>().Sum(s => s.AccessCount);

            // With no positive limit the percentage is 0; otherwise it is a 0–100 scale, so 150 of
            // 100 gives 150 before the cap below.
            var statusPercentage = dailyLimit > 0 ? (float)accessCount / (float)dailyLimit * 100F : 0;
            // The displayed percentage is capped at 100, while Status still reports Over from the
            // uncapped ratio.
            statusPercentage = statusPercentage > 100 ? 100 : statusPercentage;
            var WebServiceAccountInfo = new WebServiceAccountWidgetModel
            {
                AccessCount = accessCount,
                DailyLimit = dailyLimit,
                HasAccessCount = accessCount > 0,
                StatusPercentage = statusPercentage,
                Status = DetermineWebServiceAccountStatus(accessCount, dailyLimit)
            };
            return WebServiceAccountInfo;
        }

        /// <summary>
        /// Function to get the dataplatform status information
        /// </summary>
        public DataPlatformWidgetModel GetDataPlatformWidget()
        {
           // Single throws unless the query returns exactly one row.
           return Session.Query<DataPlatformWidgetModel>().Single();
            
        }

        /// <summary>
        /// Test to check database connection
        /// </summary>
        public bool TestDatabaseConnections()
        {
            // Any tenant returned over a site connection counts as a working connection; an empty
            // result gives false.
            var tenents = TenantActions.GetAllTenants(ConnectionType.SiteConnection);
            return tenents.Count > 0 ? true : false;
        }

        /// <summary>
        /// Test the fmnp snapshot database connection
        /// </summary>
        public bool TestFNMPSnapshotDatabaseConnection()
        {
            // A fresh manager is created per call and the result of its own test is passed
            // through.
            var manager = m_ReportSnapshotManagerFactory();
            return manager.TestFNMPSnapshotDatabaseConnection();
        }

        public ImportResolverErrorWidgetModel GetImportResolverErrorResult()
        {
            // Returns null when no result row exists.
            return Session.Query<ImportResolverErrorWidgetModel>().FirstOrDefault();
        }

        public IEnumerable<ImportResolverErrorModel> GetImportResolverErrors()
        {
            // Returns the query without running it, so it executes when the caller enumerates it.
            return Session.Query<ImportResolverErrorModel>();
        }
    }
}
