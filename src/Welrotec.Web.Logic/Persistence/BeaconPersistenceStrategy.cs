/*
 * Maps beacon database rows to BeaconPropertiesEditModel and back, and works out the statuses
 * shown for a beacon. MapToModel reads extra environment values from per-beacon property rows. It
 * derives activity and policy status by comparing the last known activity time with a window built
 * from the global download interval. It also checks the reported version against a minimum for
 * upgrade and loads the beacon's alerts as notifications. DoSave saves the beacon through the base
 * class and then rewrites its subnet mappings from the model's added and removed subnet lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welrotec.Beacon.Data;
using Welrotec.Beacon.Data.Scheduling;
using Welrotec.Web.Data.ViewModels;
using GalveTix.Implementation.Configuring.ConfApi;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.Impl;
using Welrotec.Common.Logging;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Core.Persistence;
using GalveTix.Compliance.Common;
using Welrotec.Web.Logic.Properties;
using System.Diagnostics;
using Welrotec.BatchProcessing.Data;
using Welrotec.Web.Data.ViewModels.Beacons;

namespace Welrotec.Web.Logic.Persistence
{
    public class BeaconPersistenceStrategy : BeaconRelatedPersistenceStrategyBase<BeaconPropertiesEditModel, GalveTix.Compliance.Database.API.Beacon>
    {
        private static readonly ILogger log = LogManager.GetLogger("BeaconPersistenceStrategy");

        /// <summary>
        /// Minimum version that must be reported by a beacon in order to allow it to be upgraded via the upgrade url (http://beaconhostname:8080/upgrade).
        /// Note that lower versions (if reported) will still be permitted to be upgraded via the normal upgrade mechanism.
        /// Also note that pre-version 10 beacons are unlikely to be able to be upgraded successfully.
        /// </summary>
        private const string c_MinimumVersionStringForUpgrade = "10.1";

        public BeaconPersistenceStrategy(IComplianceDatabaseLayer databaseLayer, IBeaconPolicyLogic beaconPolicyLogic)
            : base(databaseLayer, beaconPolicyLogic)
        {}

        protected override void MapToModel(GalveTix.Compliance.Database.API.Beacon beacon, BeaconPropertiesEditModel model)
        {
            model.BeaconId = beacon.BeaconID;
            model.Overview.BeaconUID = beacon.BeaconUID;
            model.Overview.BeaconName = beacon.BeaconName;
            model.Overview.BeaconDesc = beacon.BeaconDescription;
            // EnabledStatus uses 0 for enabled and 1 for disabled. MapFromModel inverts it the
            // same way, so any value other than 0 saves as disabled.
            model.Overview.EnabledStatus = beacon.BeaconStatus == true ? 0 : 1;
            model.Overview.HostName = beacon.BeaconLocation;
            // Each of these three calls does its own lookup by beacon ID and key. A missing row
            // shows as an empty string.
            model.Overview.OSVersion = GetBeaconPropertValue(beacon.BeaconID, "EnvironmentWindowsProductName");
            model.Overview.PowershellVersion = GetBeaconPropertValue(beacon.BeaconID, "PowerShellVersion");
            model.Overview.DotnetVersion = GetBeaconPropertValue(beacon.BeaconID, "DotNetFrameworkVersion");
            model.Overview.UpgradeMode = beacon.UpgradeModeID;
            model.Overview.BeaconUpgradeStatus = beacon.UpgradeStatusID;
            model.Overview.UpgradeStatusTime = beacon.UpgradeStatusTimeNullable;            
            model.Overview.SpecificVersionPackageID = beacon.AvailablePackageIDNullable;

            // A null activity time becomes DateTime.MinValue. Both status methods treat that value
            // as never reported, never as overdue.
            var lastKnownActivityTime = beacon.IsLastKnownActivityTimeNull ? DateTime.MinValue : beacon.LastKnownActivityTime;

            model.Overview.BeaconStatus = BeaconActivityStatusIDGet(beacon.BeaconStatus, beacon.ActivityStatusID, lastKnownActivityTime);
            model.Overview.PolicyStatus = BeaconPolicyStatusGet(beacon.CurrentPolicyRevisionNo, lastKnownActivityTime);
            model.Overview.WebServerStatus = beacon.WebServerStatusID;
            model.Overview.LastReported = beacon.LastKnownActivityTimeNullable;
            model.Overview.VersionDetails = string.IsNullOrEmpty(beacon.Version) ? Resources.BeaconVersion_NotReported : beacon.Version;
            model.Overview.AutomaticUpgradeIsPossible = CheckIfVersionSupportsUpgrade(beacon.Version);
            // A null parent is shown as Guid.Empty, and MapFromModel turns Guid.Empty back into
            // null.
            model.Overview.ParentUID = beacon.PrimaryParentUIDNullable.GetValueOrDefault(Guid.Empty);
            LoadNotifications(model);
        }

        protected override void MapFromModel(BeaconPropertiesEditModel model, GalveTix.Compliance.Database.API.Beacon beacon)
        {
            beacon.BeaconID = model.BeaconId;
            beacon.BeaconUID = model.Overview.BeaconUID;
            beacon.BeaconName = model.Overview.BeaconName;
            beacon.BeaconDescription = model.Overview.BeaconDesc;
            beacon.BeaconStatus = model.Overview.EnabledStatus == 0 ? true : false;
            beacon.BeaconLocation = model.Overview.HostName;
            // A null UpgradeMode leaves the stored mode as it was instead of clearing it.
            if (model.Overview.UpgradeMode != null)
            {
                beacon.UpgradeModeID = (int)model.Overview.UpgradeMode;
            }
            beacon.PrimaryParentUIDNullable = model.Overview.ParentUID != Guid.Empty ? (Guid?)model.Overview.ParentUID : null;
            beacon.AvailablePackageIDNullable = model.Overview.SpecificVersionPackageID;
        }

        protected override void  DoSave(BeaconPropertiesEditModel model, GalveTix.Compliance.Database.API.Beacon beacon)
        {
            // get the beacon Subnet mappings
            IQueryable<BeaconSiteSubnetMapping> beaconSubnetMappings;
            BeaconSiteSubnetMappingCollection beaconSubnetMappingCollection;

            var cds = new { beacon };
            // The beacon is saved through the base class before any subnet mapping is touched. The
            // mappings below use cds.beacon.BeaconID as it stands after that call.
            base.DoSave(model, cds.beacon);

            // Subnet mappings are left alone unless the model reports changes.
            if (model.Subnets.HasChanges())
            {
                // The HashSet gives the query a membership test over the added IDs. For example,
                // with Added {3, 5} and a row already present for subnet 5, that row is replaced
                // with nothing, and then rows for 3 and 5 are inserted.
                var subnetIDs = new HashSet<int>(model.Subnets.Added);
                beaconSubnetMappings =
                    from m in Session.Query<BeaconSiteSubnetMapping>()
                   where m.BeaconID == cds.beacon.BeaconID && subnetIDs.Contains(m.SubnetID)
                    select (m);
                
                beaconSubnetMappingCollection = new BeaconSiteSubnetMappingCollection();

                // Remove the existing mappings of the added subnets before inserting them again
                foreach (BeaconSiteSubnetMapping beaconSubnetMapping in beaconSubnetMappings)
                {
                    beaconSubnetMappingCollection.Add(beaconSubnetMapping);
                }
                if (beaconSubnetMappingCollection.Count > 0)
                {
                    DatabaseLayer.BeaconSiteSubnetMapping.ReplaceSubset(beaconSubnetMappingCollection, new BeaconSiteSubnetMappingCollection());
                }
                beaconSubnetMappingCollection = new BeaconSiteSubnetMappingCollection();

                // Insert the rest of records
                foreach (int subnetID in model.Subnets.Added)
                {
                    beaconSubnetMappingCollection.Add(new BeaconSiteSubnetMapping(cds.beacon.BeaconID, subnetID));
                }

                if (beaconSubnetMappingCollection.Count > 0)
                {
                    DatabaseLayer.BeaconSiteSubnetMapping.SaveAll(beaconSubnetMappingCollection);
                }

                // delete the removed beacon Subnet mappings records
                beaconSubnetMappingCollection = new BeaconSiteSubnetMappingCollection();

                //Delete the subset all at one time
                foreach (int subnetID in model.Subnets.Removed)
                {
                    // Removed mappings are built from the beacon ID and subnet ID instead of being
                    // loaded. All of them go to ReplaceSubset in one call with an empty
                    // replacement.
                    beaconSubnetMappingCollection.Add(new BeaconSiteSubnetMapping(cds.beacon.BeaconID, subnetID));
                }

                if (beaconSubnetMappingCollection.Count > 0)
                {
                    DatabaseLayer.BeaconSiteSubnetMapping.ReplaceSubset(beaconSubnetMappingCollection, new BeaconSiteSubnetMappingCollection());
                }            
                
            }
        }

        /// <summary>
        /// Returns 15 if anything throws, including int.Parse on a non-numeric value; the error is
        /// only logged at debug level. A missing or empty global property uses the PolicySummary
        /// default value instead.
        /// </summary>
        protected int GetBeaconDownloadInterval()
        {
            var interval = 15;
            try
            {
                var policySummary = new PolicySummary();
                string beaconDownloadInterval =  policySummary.BBeaconDownloadInterval.UniqueName;
                PropertyValueCollection properties = _BeaconPolicyLogic.GetGlobalProperties();
                // Only the first global property with the matching name is used.
                var downloadIntervalString = (from x in properties where x.Name == beaconDownloadInterval select x.Value).FirstOrDefault();
                if (!string.IsNullOrEmpty(downloadIntervalString))
                {
                    interval = int.Parse(downloadIntervalString);
                }
                else
                {
                    interval = policySummary.BBeaconDownloadInterval.Value;
                }
            }
            catch (Exception ex)
            {
                log.Debug("Failed to get the download interval for beacon: {0}", ex.GetBaseException().Message);
            }
            return interval;
        }

        private string GetBeaconPropertValue(int beaconId, string keyName)
        {
            BeaconPropertyValue property = DatabaseLayer.BeaconPropertyValue.GetByBeaconIDKeyName(beaconId, keyName);
            return property != null ? property.Value : string.Empty;
        }

        /// <summary>
        /// Yields 1 when disabled, keeps 10 or 4 as reported, yields 3 when overdue, and otherwise
        /// keeps the reported ID. The initial 2 is always overwritten. Overdue means last activity
        /// plus (interval × 2 + 10) minutes is before now. With interval 15, that is 40 minutes, so
        /// activity at 10:00 checked at 10:41 gives 3. DateTime.MinValue is never overdue. The
        /// interval is read from global properties on each call.
        /// </summary>
        public int BeaconActivityStatusIDGet(bool isEnabled, int currentActivityStatusID, DateTime lastKnownActivityTime)
        {
            int beaconStatusId = 2;

            if (!isEnabled)
            {
                beaconStatusId = 1;
            }
            else if (currentActivityStatusID == 10 || currentActivityStatusID == 4)
            {
                beaconStatusId = currentActivityStatusID;
            }
            else if (lastKnownActivityTime.AddMinutes((GetBeaconDownloadInterval() * 2) + 10).CompareTo(DateTime.Now) < 0 && (lastKnownActivityTime > DateTime.MinValue))
            {
                beaconStatusId = 3;
            }
            else
            {
                beaconStatusId = currentActivityStatusID;
            }
            
            return beaconStatusId;
        }

        public string BeaconActivityStatusGet(bool isEnabled, int currentActivityStatusID, DateTime lastKnownActivityTime)
        {
            int beaconStatusId = BeaconActivityStatusIDGet(isEnabled, currentActivityStatusID, lastKnownActivityTime);

         // The status ID is resolved to a resource name, and then to its en-US text.
         string resourceName = DatabaseLayer.BeaconActivityStatus.GetByID(beaconStatusId).ResourceName;
           return DatabaseLayer.ResourceStringCultureType.GetByResourceStringCultureType(resourceName, "en-US").ResourceValue;
        }

        /// <summary>
        /// Get the policy delpoyment status based on beacon reported policy version number
        /// </summary>
        public string BeaconPolicyStatusGet(int beaconPolicyVersion, DateTime lastKnownActivityTime)
        {
            // The latest policy is the row with the highest BeaconPolicyID, and its RevisionNumber
            // is compared. The result is No_Policy when no policy exists or the beacon reports 0
            // or less. It is UpToDate only on an exact match. Otherwise it is OutOfDate when the
            // same overdue window used for activity status has passed, and Awaiting_Update when it
            // has not.
            var latestBeaconPolicyVersion = (from p in DatabaseLayer.BeaconPolicy.GetAll() orderby p.BeaconPolicyID descending select p).FirstOrDefault();
            if (latestBeaconPolicyVersion == null)
            {
                return Resources.PolicyStatus_No_Policy;
            }
            var latestPolicyVersion = latestBeaconPolicyVersion.RevisionNumber;
            string policyStatus = Resources.PolicyStatus_No_Policy;
            if (beaconPolicyVersion > 0)
            {
                if (latestPolicyVersion == beaconPolicyVersion)
                {
                    policyStatus = Resources.PolicyStatus_UpToDate;                    
                }
                else if (lastKnownActivityTime.AddMinutes((GetBeaconDownloadInterval() * 2) + 10).CompareTo(DateTime.Now) < 0 && (lastKnownActivityTime > DateTime.MinValue))
                {
                    policyStatus = Resources.PolicyStatus_OutOfDate;
                }
                else
                {
                    policyStatus = Resources.PolicyStatus_Awaiting_Update;
                }
            }
            return policyStatus;
        }

        private void LoadNotifications(BeaconPropertiesEditModel model)
        {
            // Loads alerts for just this beacon's ID. The public overload below does the same for
            // a list row.
            IEnumerable<GalveTix.Compliance.Database.API.AlertInfo> alerts = DatabaseLayer.Procedures.GetAlertsByBeaconIDs(new int[] { model.BeaconId });
            model.Notifications = NotificationModel.FillNotifications(alerts);
        }

        public void LoadNotifications(BeaconListModel model)
        {
            IEnumerable<GalveTix.Compliance.Database.API.AlertInfo> alerts = DatabaseLayer.Procedures.GetAlertsByBeaconIDs(new int[] { model.BeaconID });
            model.Notifications = NotificationModel.FillNotifications(alerts);
        }
        
        private bool CheckIfVersionSupportsUpgrade(string versionString)
        {
            // Upgrade is reported as possible when no version was reported, and also when the
            // version cannot be parsed (that case is only logged). System.Version needs at least
            // major.minor, so "9.5" gives false, "10.1.2" gives true, and "11" fails to parse and
            // gives true.
            var result = true;
            var minimumVersion = new Version(c_MinimumVersionStringForUpgrade);
            if (!String.IsNullOrEmpty(versionString))
            {
                try
                {
                    var version = new Version(versionString);
                    result = version >= minimumVersion;
                }
                catch (Exception ex)
                {
                    log.Debug("Failed to convert beacon reported version '{0}' to a valid version object: {1}", versionString, ex.GetBaseException().Message);
                }
            }
            return result;
        }

    }

}
