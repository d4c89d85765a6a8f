/*
 * Loads, creates, updates and deletes discovered devices for the device properties view model by
 * overriding the base persistence strategy's Core hooks. Loading maps one DeviceListModel row into
 * the model, then adds the Oracle tree, per-task discovery status, matching beacon rules,
 * inventory evidence and notifications. Saving runs inside an explicit transaction in a fixed
 * order: duplicate check, then the add or update procedure, then Oracle listener changes, then
 * Oracle service changes, then member recalculation, then commit. Several reads depend on
 * Session.OverrideTableName being called just before the Session.Query it redirects to a
 * table-valued database function for one device.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using DevExpress.Xpo;
using Welrotec.Beacon.Data.PolicyModel;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Core.Persistence;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Logic.Properties;
using Welrotec.Web.Logic.Services.DataInputs;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.Impl;
using Kent.Boogaart.KBCsv;
using GalveTix.Database.API;
using System.Xml.Serialization;
using GalveTix.Compliance.Common;

namespace Welrotec.Web.Logic.Persistence
{
    /// <summary>
    /// Devices are keyed by the int DeviceID that the add procedure returns. Discovery tables are
    /// reached by casting DatabaseLayer to IDiscoveryTables, so the layer given to the constructor
    /// must implement that interface or those casts throw InvalidCastException.
    /// </summary>
    public class DevicePersistenceStrategy : DynamicPersistenceStrategy<DevicePropertiesModel>
    {
        /// <summary>
        /// The inventory database session is wrapped in Lazy, so it is opened only when
        /// GetInventoryReportedDate needs evidence for a device that has an external ID.
        /// </summary>
        private readonly Lazy<IInventoryDatabaseSession> m_IMSession;
        /// <summary>
        /// Supplies the full beacon target collection that GetBeaconRules matches the device
        /// against.
        /// </summary>
        private readonly IBeaconPolicyLogic m_BeaconPolicyLogic;
        private const string c_OracleServiceKey = "{0}||{1}";
        /// <summary>
        /// Resolves the inventory feed from its connection string; both GetExternalIDs and
        /// IsInventoryConnectionAccessible use it.
        /// </summary>
        private readonly IDataInputsService m_DataInputsService;

        public DevicePersistenceStrategy(IComplianceDatabaseLayer databaseLayer, Lazy<IInventoryDatabaseSession> imSession, IBeaconPolicyLogic beaconPolicyLogic, IDataInputsService dataInputsService)
            : base(databaseLayer)
        {
            // Only these two dependencies are checked here; databaseLayer goes to the base
            // constructor and dataInputsService is stored without a check.
            Welrotec.Web.Core.Ensure.ArgumentNotNull("beaconPolicyLogic", beaconPolicyLogic);
            Welrotec.Web.Core.Ensure.ArgumentNotNull("imSession", imSession);

            m_BeaconPolicyLogic = beaconPolicyLogic;
            m_IMSession = imSession;
            m_DataInputsService = dataInputsService;
        }
       

        #region Getting additional data
        /// <summary>
        /// Rebuilds the virtualization product option list around the key already selected in the
        /// model, so the returned model carries the full list again.
        /// AdvancedVirtualization.VirtualizationProduct must already be set, because its Key is
        /// read.
        /// </summary>
        public DevicePropertiesModel LoadComboboxValues(DevicePropertiesModel device)
        {
            PopulateVirtualizationProduct(device, device.AdvancedVirtualization.VirtualizationProduct.Key);
            return device;
        }
        #endregion

        #region Load methods
        /// <summary>
        /// Produces the defaults for a new device form; the type argument is not used here.
        /// </summary>
        protected override DevicePropertiesModel LoadEmptyCore(int? type)
        {
            var model = new DevicePropertiesModel();
            // The cast to IDiscoveryTables gives access to the product lookup table. Every product
            // row is loaded so StringWithKey can offer them all as options.
            var products = ((IDiscoveryTables)DatabaseLayer).VirtualizationProductName.GetAll();

            //Setting default value with virtualization product
            model.AdvancedVirtualization.VirtualizationProduct = new StringWithKey<int>(1, products, "VirtualizationProductNameID", "ProductName");

            //Setting default value with port - 443
            model.AdvancedVirtualization.VirtualizationPort = 443;

            return model;
        }

        /// <summary>
        /// Only an exact single match is mapped. A missing key, or more than one row, returns a
        /// blank model whose DeviceID stays at its default, and LoadNotifications still queries
        /// alerts for that ID.
        /// </summary>
        protected override DevicePropertiesModel LoadCore(int key)
        {
            var model = new DevicePropertiesModel();
            var deviceProperties = Session.Query<DeviceListModel>().Where(d => d.DeviceID == key);

            if (deviceProperties.Count() == 1)
            {
                MapToModel(deviceProperties.FirstOrDefault(), model);
            }

            LoadNotifications(model);

            return model;
        }
        #endregion

        #region Saving methods
        /// <summary>
        /// The whole add runs in one transaction scope. An exception from EnsureUniqueDevice or
        /// from any procedure leaves the using block before ExplicitCommitTransaction is reached.
        /// </summary>
        protected override void CreateCore(DevicePropertiesModel model)
        {
            using (Session.DoTransaction(IsolationLevel.Unspecified, false))
            {
                // The duplicate check runs before the insert and inside the same transaction, so
                // the new row cannot match itself.
                EnsureUniqueDevice(model);

                // The procedure returns the new DeviceID, which is written back to the model
                // because the listener, service and member-calculation steps below all need it.
                // Virtualization product and port are sent only for virtualization hosts; for
                // other devices both go as 0, so the 443 default in the model is not stored.
                model.DeviceID = DatabaseLayer.Procedures.DiscoveredDeviceAddManual(DiscoveredDeviceExtended.DefaultComputerID,
                                                                               model.DeviceName,
                                                                               model.DomainName,
                                                                               model.DnsFullName,
                                                                               model.IpAddress,
                                                                               string.Empty,
                                                                               model.PhysicalAddress,
                                                                               model.IsAgentInstalled,
                                                                               model.IsVirtualizationHost ? model.AdvancedVirtualization.VirtualizationProduct.Key : 0,
                                                                               model.IsVirtualizationHost ? model.AdvancedVirtualization.VirtualizationPort : 0,
                                                                               model.IsSqlServer,
                                                                               model.IsVirtualDesktopBroker,
                                                                               model.AdvancedVirtualDesktopBrokerProduct.VirtualDesktopBrokerProduct,
                                                                               model.IsVirtualDesktop);

                // Listeners are saved before services because UpdateKnownOracleServices reads the
                // device's stored listeners to resolve each service's listener by port. A listener
                // added in the same edit is found only after this call has saved it.
                UpdateKnownOracleListeners(model.DeviceID, model.Listeners);
                UpdateKnownOracleServices(model.DeviceID, model.Listeners);
				
                // Recalculated after all device and Oracle data are written and before the commit,
                // so it sees the new values.
                DatabaseLayer.Procedures.DiscoveredDeviceCalculateMembers(model.DeviceID);

                Session.ExplicitCommitTransaction();
            }
        }

        /// <summary>
        /// Mirrors CreateCore for an existing row. Unlike the add call, the virtualization-host and
        /// SQL-server flags are sent as 1 or 0, and product and port are passed whatever the host
        /// flag is.
        /// </summary>
        protected override void UpdateCore(int key, DevicePropertiesModel model)
        {
            using (Session.DoTransaction(IsolationLevel.Unspecified, false))
            {
                // When editing, EnsureUniqueDevice ignores matches whose ID equals model.DeviceID,
                // so this relies on model.DeviceID holding the edited device's ID.
                EnsureUniqueDevice(model);

                DatabaseLayer.Procedures.DiscoveredDeviceUpdateManual(key,
                                                                     model.DeviceName,
                                                                     model.DomainName,
                                                                     model.DnsFullName,
                                                                     model.IpAddress,
                                                                     string.Empty,
                                                                     model.PhysicalAddress,
                                                                     model.IsAgentInstalled,
                                                                     model.IsVirtualizationHost ? 1 : 0,
                                                                     model.AdvancedVirtualization.VirtualizationProduct.Key,
                                                                     model.AdvancedVirtualization.VirtualizationPort,
                                                                     model.IsSqlServer ? 1 : 0,
                                                                     model.IsVirtualDesktopBroker,
                                                                     model.AdvancedVirtualDesktopBrokerProduct.VirtualDesktopBrokerProduct,
                                                                     model.IsVirtualDesktop
                                                                   );
                // Uses the same order as CreateCore, listeners first, so service edits can bind to
                // listeners saved here; notifications are saved only on update.
                UpdateKnownOracleListeners(key, model.Listeners);
                UpdateKnownOracleServices(key, model.Listeners);
                UpdateNotifications(model);
                DatabaseLayer.Procedures.DiscoveredDeviceCalculateMembers(model.DeviceID);

                Session.ExplicitCommitTransaction();
            }
        }
        #endregion

        #region Deleting methods
        /// <summary>
        /// The delete is a single procedure call with no explicit transaction scope, unlike create
        /// and update.
        /// </summary>
        protected override void DeleteCore(int key)
        {
            DatabaseLayer.Procedures.RemoveDiscoveredDevice(key, true);
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Checks for duplicates in two passes and throws InvalidOperationException naming the
        /// first conflicting device. The unique-field lookup decides first; only when it finds
        /// nothing, or just the edited device itself, is the merge-candidate lookup (which also
        /// uses the IP address) consulted. Example: while editing device 42, if the first lookup
        /// returns [42] and the merge lookup returns [42, 57], device 57 is reported. If the first
        /// lookup had returned [42, 57], the merge lookup would be skipped and 57 reported
        /// directly.
        /// </summary>
        protected void EnsureUniqueDevice(DevicePropertiesModel model)
        {
            var devices = DatabaseLayer.Procedures.NetworkDeviceGetByAnyUniqueFields(model.DeviceName,
                                                                                 model.DomainName,
                                                                                 model.DnsFullName,
                                                                                 model.PhysicalAddress);

            // The self-match exemption applies only when DeviceID differs from DefaultDeviceID.
            // With the default ID, any single hit counts as a conflict.
            if (devices.Count == 0 || (devices.Count == 1 && model.DeviceID != DiscoveredDeviceExtended.DefaultDeviceID &&
                                       devices[0].DeviceID == model.DeviceID))
            {
                devices = DatabaseLayer.Procedures.NetworkDeviceFindDuplicateToMergeWith(model.DeviceName,
                                                                                     model.DomainName,
                                                                                     model.DnsFullName,
                                                                                     model.PhysicalAddress,
                                                                                     model.IpAddress);

                if (devices.Count == 0)
                {
                    //There is no duplicity, everything is fine
                    return;
                }

            }

            // For a model still carrying DefaultDeviceID, the first returned device is reported
            // without further filtering.
            var firstIndex = 0;

            // For an existing device, entries that are the device itself are skipped. If every
            // entry is itself, for example the merge lookup returned only [42] for device 42,
            // there is no conflict and the method returns.
            if (model.DeviceID != DiscoveredDeviceExtended.DefaultDeviceID)
            {
                var hasIndex = false;

                for (var i = 0; i < devices.Count; i++)
                {
                    if (devices[i].DeviceID != model.DeviceID)
                    {
                        firstIndex = i;
                        hasIndex = true;
                        break;
                    }
                }

                if (!hasIndex)
                {
                    return;
                }

            }

            // The resource format string receives the conflicting device's name, NT domain, DNS
            // name, MAC and IP as placeholders 0 to 4.
            var error = string.Format(Resources.DuplicateNetworkDeviceError,
                                      devices[firstIndex].DeviceName,
                                      devices[firstIndex].NTDomainName,
                                      devices[firstIndex].DNSFullName,
                                      devices[firstIndex].PhysicalAddress,
                                      devices[firstIndex].IPAddress);

            throw new InvalidOperationException(error);
        }
        #endregion

        /// <summary>
        /// Maps internal device IDs to their IDs in the inventory feed. Null or empty input and a
        /// missing feed both yield an empty array rather than null. Devices without a row for that
        /// feed are skipped, so the result can be shorter than the input and has no positional link
        /// to it; for example, input [5, 9] where only 9 has a row gives one element.
        /// </summary>
        public int[] GetExternalIDs(int[] deviceIDs)
        {
            if (deviceIDs == null || !deviceIDs.Any())
            {
                return new int[0];
            }
            // The feed is looked up by name and inventory connection string on every call;
            // IsInventoryConnectionAccessible repeats the same lookup.
            var feedID = m_DataInputsService.GetFeedByConnectionString("GalveTix", DatabaseConnectionHelper.GetIMConnectionString());
            if (feedID == null)
            {
                return new int[0];
            }
            // Filters by the resolved feed and the requested device IDs and returns only the
            // external IDs.
            return Session.Query<DiscoveredDeviceExternalDetailModel>()
                .Where(dd => dd.FeedID == feedID && deviceIDs.Contains(dd.DeviceID))
                .Select(dd => dd.ExternalID)
                .ToArray();
        }

        #region Private Methods

        /// <summary>
        /// Copies the list row into the model, then enriches it. Order matters here: DeviceID is
        /// set first because every later query is keyed by it, and DeviceStatus is created before
        /// GetDeviceTaskStatus, which adds to its collections.
        /// </summary>
        private void MapToModel(DeviceListModel device, DevicePropertiesModel model)
        {
            model.DeviceID = device.DeviceID;
            model.DeviceName = device.DeviceName;
            model.DomainName = device.Domain;
            model.DnsFullName = device.DNSName;
            model.IpAddress = device.IPAddress;
            model.PhysicalAddress = device.MACAddress;
            model.IsAgentInstalled = device.IsAgentInstalled;
            model.IsVirtualDesktopBroker = device.IsVDIBroker;
            model.IsVirtualizationHost = device.IsVirtualizationHost;
            // A stored port of 0 is treated as unset and shown as 443. For example, a non-host
            // device saved with port 0 reads back as 443.
            model.AdvancedVirtualization.VirtualizationPort = device.VirtualizationPort != 0 ? device.VirtualizationPort : 443; // Default copied from LoadEmptyCore
            model.AdvancedVirtualDesktopBrokerProduct.VirtualDesktopBrokerProduct = device.BrokerProduct;
            model.IsVirtualDesktop = device.IsVDI;
            model.IsSqlServer = device.IsSQLServer;
            model.IsOracle = device.IsOracle;
            // Selects the stored virtualization product, falling back to key 1 when the row holds
            // 0.
            SetLookupValues(model, device);
            // Points the following Query<DeviceTreeModel> at the table-valued function for this
            // device, so the override must stay directly before the query that reads it.
            Session.OverrideTableName<DeviceTreeModel>("dbo.Tree_DeviceTreeModel({0},null,null)", model.DeviceID);
            model.OracleTree = Session.Query<DeviceTreeModel>();

            // A fresh status object means the task-status dictionary starts empty; the Add calls
            // in GetDeviceTaskStatus would throw on keys already present.
            model.DeviceStatus = new DeviceProperties_Status();

            model.DeviceStatus.DeviceDiscoveredByDetails = GetDiscoveredByDetails(model.DeviceID);
            GetDeviceTaskStatus(model);
            model.DeviceStatus.Rules = GetBeaconRules(model);

            // Evidence counts as accessible only when the inventory feed exists and the
            // reported-on record has a non-zero ComputerID; a ComputerID of 0 is treated as having
            // no inventory row.
            model.IsEvidenceAccessible = IsInventoryConnectionAccessible();

            if (model.IsEvidenceAccessible)
            {
                model.ReportedOn = GetInventoryReportedDate(model.DeviceID);
                if (model.ReportedOn.ComputerID == 0) {
                    model.IsEvidenceAccessible = false;
                }
            }
        }

        /// <summary>
        /// Returns true when a feed is registered for the inventory connection string; it does not
        /// open or test the connection itself.
        /// </summary>
        private bool IsInventoryConnectionAccessible()
        {
            var feedId = m_DataInputsService.GetFeedByConnectionString("GalveTix", DatabaseConnectionHelper.GetIMConnectionString());
            return feedId.HasValue;
        }

        /// <summary>
        /// Uses only the first external ID, and the lazy inventory session is created here on first
        /// access. When there is no external ID or no inventory row, it returns an empty model
        /// rather than null, so MapToModel can read ComputerID without a null check.
        /// </summary>
        private DeviceEvidenceReportedOnModel GetInventoryReportedDate(int deviceId)
        {
            var deviceIDs = this.GetExternalIDs(new int[] { deviceId });
            DeviceEvidenceReportedOnModel result = null;
            if (deviceIDs.Any())
            {
                result = m_IMSession.Value.Session.Query<DeviceEvidenceReportedOnModel>().Where(d => d.ComputerID == deviceIDs.First()).FirstOrDefault();
            }
            return result ?? new DeviceEvidenceReportedOnModel();
        }

        /// <summary>
        /// Loads all beacon names and rule names once into dictionaries shared by the eight
        /// GetStatusDetails calls, so name lookups are done in memory. The single table override is
        /// set before all eight queries on DiscoveredDeviceTaskStatus. Each query sorts newest
        /// start time first; on equal times, successful runs come first because true sorts after
        /// false and the order is descending.
        /// </summary>
        private void GetDeviceTaskStatus(DevicePropertiesModel model)
        {
            var beacons = Session.Query<GalveTix.Compliance.Database.API.Beacon>().ToDictionary(b => b.BeaconUID, b => b.BeaconName);
            var rules = Session.Query<BeaconRule>().ToDictionary(r => r.BeaconRuleID, r => r.RuleName);

            Session.OverrideTableName<DiscoveredDeviceTaskStatus>("dbo.DiscoveredDeviceGetLastTaskTypeStatusByDeviceID({0})", model.DeviceID);
            //Oracle - Database Discovery
            var deviceTaskStatuses = Session.Query<DiscoveredDeviceTaskStatus>().Where(t => t.TaskTypeID == 6).OrderByDescending(t => t.StartDateTime).ThenByDescending(t => t.Success);
            // Two task types go into a keyed dictionary instead of separate properties; Add throws
            // ArgumentException if a key is already present.
            model.DeviceStatus.OracleDatabaseInventoryDetails.Add(6, GetStatusDetails(deviceTaskStatuses, beacons, rules));

            //Oracle - VM Discovery
            deviceTaskStatuses = Session.Query<DiscoveredDeviceTaskStatus>().Where(t => t.TaskTypeID == 9).OrderByDescending(t => t.StartDateTime).ThenByDescending(t => t.Success);
            model.DeviceStatus.OracleDatabaseInventoryDetails.Add(9, GetStatusDetails(deviceTaskStatuses, beacons, rules));

            //Tvm - (Adoption)
            deviceTaskStatuses = Session.Query<DiscoveredDeviceTaskStatus>().Where(t => t.TaskTypeID == 4).OrderByDescending(t => t.StartDateTime).ThenByDescending(t => t.Success);
            model.DeviceStatus.AdoptionDetails = GetStatusDetails(deviceTaskStatuses, beacons, rules);

            //TvmVirtualization - (Virtual Infrastructure)
            deviceTaskStatuses = Session.Query<DiscoveredDeviceTaskStatus>().Where(t => t.TaskTypeID == 5).OrderByDescending(t => t.StartDateTime).ThenByDescending(t => t.Success);
            model.DeviceStatus.VirtualInfrastructureDetails = GetStatusDetails(deviceTaskStatuses, beacons, rules);

            //XenDesktop - (Broker discovery)
            deviceTaskStatuses = Session.Query<DiscoveredDeviceTaskStatus>().Where(t => t.TaskTypeID == 7).OrderByDescending(t => t.StartDateTime).ThenByDescending(t => t.Success);
            model.DeviceStatus.XenDesktopDetails = GetStatusDetails(deviceTaskStatuses, beacons, rules);

            //WMI - (Hardware/Software)
            deviceTaskStatuses = Session.Query<DiscoveredDeviceTaskStatus>().Where(t => t.TaskTypeID == 3).OrderByDescending(t => t.StartDateTime).ThenByDescending(t => t.Success);
            model.DeviceStatus.HardwareSoftwareDetails = GetStatusDetails(deviceTaskStatuses, beacons, rules);

            //SAP - (SAP Inventory)
            deviceTaskStatuses = Session.Query<DiscoveredDeviceTaskStatus>().Where(t => t.TaskTypeID == 20).OrderByDescending(t => t.StartDateTime).ThenByDescending(t => t.Success);
            model.DeviceStatus.CALInventoryDetails = GetStatusDetails(deviceTaskStatuses, beacons, rules);

            //Oracle - VM Inventory
            deviceTaskStatuses = Session.Query<DiscoveredDeviceTaskStatus>().Where(t => t.TaskTypeID == 8).OrderByDescending(t => t.StartDateTime).ThenByDescending(t => t.Success);
            model.DeviceStatus.OracleVMInventoryDetails = GetStatusDetails(deviceTaskStatuses, beacons, rules);
        }

        /// <summary>
        /// Walks the runs newest first and keeps the newest failure seen before the newest success,
        /// then stops at that success; older runs are ignored. Example: runs at T3 fail, T2 fail,
        /// T1 succeed give a failure from T3 and a success from T1, skip T2, and set
        /// RecentStatusDate to T3. With no runs, every field keeps its default and RecentStatusDate
        /// is null.
        /// </summary>
        private StatusDetails GetStatusDetails(IEnumerable<DiscoveredDeviceTaskStatus> deviceTaskStatuses, Dictionary<Guid, string> beacons, Dictionary<int, string> rules)
        {
            var taskDetails = new StatusDetails();

            // TaskTypeId is taken from the first row and left at its default when the sequence is
            // empty; Any, FirstOrDefault and foreach each enumerate the sequence separately.
            if (deviceTaskStatuses.Any())
            {
                taskDetails.TaskTypeId = deviceTaskStatuses.FirstOrDefault().TaskTypeID;
            }

            foreach (var status in deviceTaskStatuses)
            {
                // Parses the stored XML status into a summary, steps and messages, which feed both
                // the success and failure branches.
                var result = TaskStatus.FromXML(status.DetailedStatus);

                string rule;
                // Missing or unknown rule IDs and beacon UIDs fall back to the resource error
                // texts, and a null name found in a dictionary is also treated as missing.
                var ruleName = Resources.RuleDoesNotExistError;
                if (!status.IsBeaconRuleIDNull && rules.TryGetValue(status.BeaconRuleID, out rule) && rule != null)
                {
                    ruleName = rule;
                }

                string beacon;
                var beaconName = Resources.BeaconDoesNotExistError;
                if (!status.IsBeaconUIDNull && beacons.TryGetValue(status.BeaconUID, out beacon) && beacon != null)
                {
                    beaconName = beacon;
                }

                if (status.Success)
                {
                    taskDetails.LastSuccessBeacon = beaconName;
                    taskDetails.LastSuccessDateTime = status.StartDateTime;
                    taskDetails.LastSuccessSummary = result.DetailedStatusString;
                    taskDetails.LastSuccessList = new List<string>();
                    taskDetails.LastSuccessRule = ruleName;
                    taskDetails.LastSuccessSteps = TaskStepResults(result.Steps);
                    taskDetails.LastSuccessMessages = result.Messages;
                    // A single distinct credential across all steps is lifted to the task level
                    // and cleared from each step so it is shown once. Several distinct credentials
                    // give the MultipleCredentialsUsed text and the steps keep their own; none
                    // leaves the field empty. For example, steps using "a", "a" and "" yield "a".
                    if (string.IsNullOrWhiteSpace(taskDetails.LastSuccessCredential))
                    {
                        var credentialsU = GetCredentials(taskDetails.LastSuccessSteps);
                        if (credentialsU.Length == 1)
                        {
                            taskDetails.LastSuccessCredential = credentialsU[0];
                            taskDetails.LastSuccessSteps.ForEach(i => i.CredentialUsed = string.Empty);
                        }
                        else if (credentialsU.Length > 1)
                        {
                            taskDetails.LastSuccessCredential = Resources.MultipleCredentialsUsed;
                        }
                    }

                    // Stops at the newest success, so a failure is recorded only if it sorts ahead
                    // of that success.
                    break;
                }
                else if (!taskDetails.LastFailureDateTime.HasValue)
                {
                    taskDetails.LastFailureBeacon = beaconName;
                    taskDetails.LastFailureDateTime = status.StartDateTime;
                    taskDetails.LastFailureSummary = result.DetailedStatusString;
                    taskDetails.LastFailureList = new List<string>();
                    taskDetails.LastFailureSteps = TaskStepResults(result.Steps);
                    taskDetails.LastFailureMessages = result.Messages;
                    taskDetails.LastFailureRule = ruleName;
                    if (string.IsNullOrWhiteSpace(taskDetails.LastFailureCredential))
                    {
                        var credentialsF = GetCredentials(taskDetails.LastFailureSteps);
                        if (credentialsF.Length == 1)
                        {
                            taskDetails.LastFailureCredential = credentialsF[0];
                            taskDetails.LastFailureSteps.ForEach(i => i.CredentialUsed = string.Empty);
                        }
                        else if (credentialsF.Length > 1)
                        {
                            taskDetails.LastFailureCredential = Resources.MultipleCredentialsUsed;
                        }
                    }
                }
            }

            // Given the descending order, a recorded failure is never older than the recorded
            // success, so when both exist the failure time normally wins. On equal times the
            // ternary picks the success time. When neither exists, the failure branch assigns
            // null.
            if (taskDetails.LastSuccessDateTime.HasValue && taskDetails.LastFailureDateTime.HasValue)
            {
                taskDetails.RecentStatusDate = taskDetails.LastFailureDateTime > taskDetails.LastSuccessDateTime ? taskDetails.LastFailureDateTime : taskDetails.LastSuccessDateTime;
            }
            else if (taskDetails.LastSuccessDateTime.HasValue)
            {
                taskDetails.RecentStatusDate = taskDetails.LastSuccessDateTime;
            }
            else
            {
                taskDetails.RecentStatusDate = taskDetails.LastFailureDateTime;
            }

            return taskDetails;
        }

        /// <summary>
        /// Returns the distinct, non-empty credential texts. TaskStepResults has already replaced
        /// the integrated marker with its resource text, so that marker counts as one credential.
        /// </summary>
        private string[] GetCredentials(List<StatusStepDetails> steps)
        {
            var cred = steps.Where(s => !string.IsNullOrEmpty(s.CredentialUsed)).Select(s => s.CredentialUsed).Distinct();
            return cred.ToArray();
        }

        /// <summary>
        /// Converts each parsed step into a display row, keeping the same order.
        /// </summary>
        private List<StatusStepDetails> TaskStepResults(List<TaskStatusStep> steps)
        {
            var stepList = new List<StatusStepDetails>();

            foreach (var step in steps)
            {
                var stepResults = new StatusStepDetails();
                stepResults.Summary = step.DetailedStatusString;
                stepResults.Success = step.isSuccess();

                // The integrated-authentication marker is replaced with localized resource text;
                // every other credential is copied unchanged.
                if (step.Credential == "[[INTEGRATED]]")
                {
                    stepResults.CredentialUsed = Resources.IntegratedCredential;
                }
                else
                {
                    stepResults.CredentialUsed = step.Credential;
                }

                stepResults.Messages = step.Messages;
                stepResults.CommandLine = step.CommandLine;

                // Error text is shown only when non-blank, with the result code in uppercase hex;
                // for example, Value "E" and Result 255 give "E(ErrorCode = 0xFF)".
                if (step.LastError != null && !String.IsNullOrWhiteSpace(step.LastError.Value))
                {
                    stepResults.LastError = String.Format("{0}(ErrorCode = 0x{1})", step.LastError.Value, step.LastError.Result.ToString("X"));
                }
                stepResults.ProcessStandardOut = step.ProcessStdOut;
                stepResults.ProcessStandardError = step.ProcessStdErr;

                stepList.Add(stepResults);
            }

            return stepList;
        }

        /// <summary>
        /// Finds the rule names that apply to the device. The targeting calculator is run on a
        /// Device carrying only name and IP, and the matched target IDs are joined with spaces, for
        /// example 3, 7 and 12 become "3 7 12". That string is passed with the device ID to the
        /// table-valued function, and the names are ordered by RulePriority and de-duplicated.
        /// </summary>
        private List<string> GetBeaconRules(DevicePropertiesModel model)
        {
            var device = new Welrotec.Discovery.API.Device
            {
                DeviceName = model.DeviceName,
                IPAddress = model.IpAddress
            };

            TargetCollection targets = m_BeaconPolicyLogic.GetAllTargets();
            var calc = new DeviceToTargetCalculator(targets, null, true);
            var targetingSet = calc.GetTargetsForDevice(device);
            var targetIDs = targetingSet.Targets.Select(t => t.TargetID);
            // With no matching targets, the second function argument is an empty string.
            Session.OverrideTableName<BeaconRule>("dbo.BeaconRuleGetManyByDeviceIDAndBeaconTargetIDs({0}, {1})", model.DeviceID, string.Join<int>(" ", targetIDs));
            var results = Session.Query<BeaconRule>().OrderBy(b => b.RulePriority).Select(b => b.RuleName).Distinct().ToList();
            return results;
        }

        /// <summary>
        /// Reads the discovered-by rows for one device through a table-valued function. The
        /// override applies to the Query that follows it, so the two calls must stay together.
        /// </summary>
        public List<DeviceDiscoveredByDetails> GetDiscoveredByDetails(int DeviceID)
        {
            Session.OverrideTableName<DeviceDiscoveredByDetails>("dbo.DeviceDiscoveredByDetails({0})", DeviceID);

            var deviceDiscoveredByDetails = Session.Query<DeviceDiscoveredByDetails>().ToList();
            return deviceDiscoveredByDetails;
        }

        /// <summary>
        /// A null row or a product ID of 0 selects key 1, the same default that LoadEmptyCore uses.
        /// </summary>
        private void SetLookupValues(DevicePropertiesModel model, DeviceListModel device)
        {
            PopulateVirtualizationProduct(model, device == null || device.VirtualizationProductID == 0 ? 1 : device.VirtualizationProductID);
        }

        /// <summary>
        /// Reloads the full product list on every call and wraps it with the selected key, using
        /// the same ID and name columns as LoadEmptyCore.
        /// </summary>
        private void PopulateVirtualizationProduct(DevicePropertiesModel model, int value)
        {
            var products = ((IDiscoveryTables)DatabaseLayer).VirtualizationProductName.GetAll();
            model.AdvancedVirtualization.VirtualizationProduct = new StringWithKey<int>(value, products, "VirtualizationProductNameID", "ProductName");
        }

        /// <summary>
        /// Applies tree edits for listener nodes to the stored listener rows; null changes leave
        /// everything untouched. Removed and updated nodes are matched by NodeIndex against
        /// KnownOracleListenerID, so for existing listener nodes NodeIndex must hold that ID. Added
        /// nodes create new rows flagged as manually added. An item that is both updated and
        /// removed is edited, then deleted.
        /// </summary>
        private void UpdateKnownOracleListeners(int deviceID, ListChanges<string, DeviceTreeModel> listenerChanges)
        {
            if (listenerChanges != null)
            {
                var addedListeners = listenerChanges.Added.Where(l => l.IsListener);
                // ToDictionary throws ArgumentException if two listener nodes in the same change
                // set share a NodeIndex.
                var removedListeners = listenerChanges.Removed.Where(l => l.IsListener).ToDictionary(l => l.NodeIndex);
                var updatedListeners = listenerChanges.Updated.Where(l => l.IsListener).ToDictionary(l => l.NodeIndex);

                var listeners = ((IDiscoveryTables)DatabaseLayer).KnownOracleListener.GetAllByDeviceID(deviceID);

                foreach (var item in listeners)
                {
                    if (updatedListeners.ContainsKey(item.KnownOracleListenerID))
                    {
                        var newValue = updatedListeners[item.KnownOracleListenerID];

                        item.Name = newValue.TreeName;
                        item.Version = newValue.Version;
                        // Any updated listener is flagged as manually added, even when only its
                        // version or port changed.
                        item.ManuallyAdded = true;
                        item.Port = (int)newValue.ListenerPort;
                    }

                    if (removedListeners.ContainsKey(item.KnownOracleListenerID))
                    {
                        item.Delete();
                    }
                }

                // New rows are appended to the loaded collection, so the single SaveAll below
                // receives both edited and new listeners.
                foreach (var element in addedListeners)
                {
                    listeners.Add(new KnownOracleListener(deviceID,
                                                          (int)element.ListenerPort,
                                                          element.TreeName,
                                                          element.Version,
                                                          manuallyAdded: true));
                }

                ((IDiscoveryTables)DatabaseLayer).KnownOracleListener.SaveAll(listeners);
            }
        }

        /// <summary>
        /// Applies the same scheme to nodes whose type name is "Service". A service's parent
        /// listener is found by port among the device's stored listeners, which include those
        /// UpdateKnownOracleListeners has just saved. Example: a service node with ListenerPort P
        /// binds to the stored listener on port P; with no port, or no listener on P, it belongs to
        /// the device directly.
        /// </summary>
        private void UpdateKnownOracleServices(int deviceID, ListChanges<string, DeviceTreeModel> serviceChanges)
        {
            if (serviceChanges != null)
            {
                // handle new services
                var addedListeners = serviceChanges.Added.Where(l => l.NodeTypeName == "Service");
                var removedListeners = serviceChanges.Removed.Where(l => l.NodeTypeName == "Service").ToDictionary(s => s.NodeIndex);
                var updatedListeners = serviceChanges.Updated.Where(l => l.NodeTypeName == "Service").ToDictionary(s => s.NodeIndex);

                // listeners are stored per device
                var listeners = ((IDiscoveryTables)DatabaseLayer).KnownOracleListener.GetAllByDeviceID(deviceID);

                // Keying by port requires one stored listener per port on the device; two
                // listeners with the same port make ToDictionary throw ArgumentException.
                var knownOracleListeners = listeners.ToDictionary(l => l.Port);

                var knownOracleServices = ((IDiscoveryTables)DatabaseLayer).KnownOracleService.GetAllByDeviceID(deviceID);

                foreach (var item in knownOracleServices)
                {
                    if (updatedListeners.ContainsKey(item.KnownOracleServiceID))
                    {
                        var newValue = updatedListeners[item.KnownOracleServiceID];

                        // Unlike listeners, a service is flagged as manually added only when it is
                        // renamed; rebinding it to another listener keeps the current flag.
                        if (newValue.TreeName != item.Name)
                        {
                            item.ManuallyAdded = true;
                        }

                        item.Name = newValue.TreeName;
                        if (newValue.ListenerPort != null && knownOracleListeners.ContainsKey((int)newValue.ListenerPort))
                        {
                            item.KnownOracleListenerID = knownOracleListeners[(int)newValue.ListenerPort].KnownOracleListenerID;
                        }
                        else
                        {
                            //Service belongs directly to the computer
                            item.KnownOracleListenerIDNullable = null;
                        }
                    }

                    // A service in both the updated and removed sets is changed first, then
                    // deleted.
                    if (removedListeners.ContainsKey(item.KnownOracleServiceID))
                    {
                        item.Delete();
                    }
                }

                foreach (var element in addedListeners)
                {
                    int? listenerID = null;
                    if (element.ListenerPort != null && knownOracleListeners.ContainsKey((int)element.ListenerPort))
                    {
                        listenerID = knownOracleListeners[(int)element.ListenerPort].KnownOracleListenerID;
                    }
                    
                    // New services are always flagged as manually added; listenerID stays null
                    // when no stored listener matches the port.
                    knownOracleServices.Add(new KnownOracleService(listenerID, deviceID, element.TreeName, manuallyAdded: true));
                }

                ((IDiscoveryTables)DatabaseLayer).KnownOracleService.SaveAll(knownOracleServices);
            }
        }

        /// <summary>
        /// Loads alerts for this device alone, through the procedure that takes an array of device
        /// IDs, and converts them into notification models.
        /// </summary>
        private void LoadNotifications(DevicePropertiesModel model)
        {
            var alertsData = DatabaseLayer.Procedures.GetAlertsByDeviceIDs(
                    new int[] { model.DeviceID }
                );

            model.Notifications = NotificationModel.FillNotifications(alertsData);
        }
        #endregion
    }
}
