/*
 * Builds the fixed set of beacon policy properties with their defaults and registers each one in
 * AllProperties through Add. OverrideValues then copies the values of a provider into its own
 * DictionaryValueProvider. It also sets the StringValue of the matching registered property, so
 * AllProperties and ValueProvider show the same overrides. Keys that match no registered property
 * are kept only in the provider.
 */
using System.Collections.Generic;
using GalveTix.Implementation.Configuring.ConfApi;

namespace Welrotec.Beacon.Data
{
    /// <summary>
    /// The properties of the beacon policy with their defaults, and the values that override them
    /// (<see cref="ValueProvider"/>).
    /// </summary>
    public class PolicySummary
    {
        /// <summary>
        /// Holds the properties in the order the constructor registers them. Every unique name here
        /// is distinct, so a name lookup finds at most one.
        /// </summary>
        private readonly List<PropertyWrapper> m_AllProperties = new List<PropertyWrapper>();
        /// <summary>
        /// Collects every override ever applied, including keys that match no property here.
        /// </summary>
        private readonly DictionaryValueProvider m_ValueProvider = new DictionaryValueProvider();

        public PolicySummary()
        {
            // Each line makes a property with its name and default, adds it to AllProperties and
            // keeps it in its own property. BBeaconDownloadInterval, for example, reads 15 until
            // it is overridden.
            BBeaconDownloadInterval = Add(new PropertyWrapperInt("BBeaconDownloadInterval", 15));
            BBeaconAllowPolicyRequestforNonTargetedDevices = Add(new PropertyWrapperBool("BBeaconAllowPolicyRequestforNonTargetedDevices", true));
            BIBMPVUEnableScanning = Add(new PropertyWrapperBool("BIBMPVUEnableScanning", false));
            BIBMPVUEnableVMWareScanning = Add(new PropertyWrapperBool("BIBMPVUEnableVMWareScanning", false));
            BIBMPVUScanIntervalMinutes = Add(new PropertyWrapperInt("BIBMPVUScanIntervalMinutes", 30));
            BAdoptionPerformAdoption = Add(new PropertyWrapperBool("BAdoptionPerformAdoption", false));
            BRemoteExecutionActionsPerformFileScanInventory = Add(new PropertyWrapperBool("BRemoteExecutionActionsPerformFileScanInventory", false));
            CTrackerPerformDockerInventoryScan = Add(new PropertyWrapperBool("CTrackerPerformDockerInventoryScan", false));
            CTrackerIncludeDirectory = Add(new PropertyWrapperString("CTrackerIncludeDirectory", string.Empty));
            CTrackerExcludeDirectory = Add(new PropertyWrapperString("CTrackerExcludeDirectory", string.Empty));
            CTrackerEmbedFileContentDirectory = Add(new PropertyWrapperString("CTrackerEmbedFileContentDirectory", string.Empty));
            CTrackerExcludeEmbedFileContentDirectory = Add(new PropertyWrapperString("CTrackerExcludeEmbedFileContentDirectory", string.Empty));
            CUsageAgentDisabled = Add(new PropertyWrapperBool("CUsageAgentDisabled", false));
            CTrackerCALInventory = Add(new PropertyWrapperBool("CTrackerCALInventory", false));
            BDiscoveryOptionsActionType = Add(new PropertyWrapperEnum("BDiscoveryOptionsActionType", 0));
            BDiscoveryOptionsGatherVMwareInventory = Add(new PropertyWrapperBool("BDiscoveryOptionsGatherVMwareInventory", false));
            // The default port lists are read from Adminconf when the summary is built, so a later
            // change there does not reach a summary that already exists.
            BDiscoveryOptionsScanPortsList = Add(new PropertyWrapperString("BDiscoveryOptionsScanPortsList", Adminconf.ADiscoveryDefaultScanPortsMinimumList.Value));
            BDiscoveryOptionsOraclePortsList = Add(new PropertyWrapperString("BDiscoveryOptionsOraclePortsList", Adminconf.ADiscoveryDefaultOraclePortsMinimumList.Value));
            BDiscoveryOptionsSQLPortsList = Add(new PropertyWrapperString("BDiscoveryOptionsSQLPortsList", Adminconf.ADiscoveryDefaultSQLPortsMinimumList.Value));
            BDiscoveryOptionsV12NPortsList = Add(new PropertyWrapperString("BDiscoveryOptionsV12NPortsList", Adminconf.ADiscoveryDefaultVirtualizationPortsMinimumList.Value));
            BDiscoveryOptionsOracleVMPortsList = Add(new PropertyWrapperString("BDiscoveryOptionsOracleVMPortsList", Adminconf.ADiscoveryDefaultOracleVMAPIPortsMinimumList.Value));
            BTargetAllowAgentDeployment = Add(new PropertyWrapperBool("BTargetAllowAgentDeployment", false));
            // A property made here without going through Add would be missing from AllProperties,
            // and OverrideValues could never set it.
            BTargetAllowAdoption = Add(new PropertyWrapperBool("BTargetAllowAdoption", false));
        }

        public PropertyWrapperInt BBeaconDownloadInterval { get; private set; }

        public PropertyWrapperBool BBeaconAllowPolicyRequestforNonTargetedDevices { get; private set; }

        public PropertyWrapperBool BIBMPVUEnableScanning { get; private set; }

        public PropertyWrapperBool BIBMPVUEnableVMWareScanning { get; private set; }

        public PropertyWrapperInt BIBMPVUScanIntervalMinutes { get; private set; }

        public PropertyWrapperBool BAdoptionPerformAdoption { get; private set; }

        public PropertyWrapperBool BRemoteExecutionActionsPerformFileScanInventory { get; private set; }

        public PropertyWrapperBool CTrackerPerformDockerInventoryScan { get; private set; }

        public PropertyWrapperString CTrackerIncludeDirectory { get; private set; }

        public PropertyWrapperString CTrackerExcludeDirectory { get; private set; }

        public PropertyWrapperString CTrackerEmbedFileContentDirectory { get; private set; }

        public PropertyWrapperString CTrackerExcludeEmbedFileContentDirectory { get; private set; }

        public PropertyWrapperBool CUsageAgentDisabled { get; private set; }

        public PropertyWrapperBool CTrackerCALInventory { get; private set; }

        public PropertyWrapperEnum BDiscoveryOptionsActionType { get; private set; }

        public PropertyWrapperBool BDiscoveryOptionsGatherVMwareInventory { get; private set; }

        public PropertyWrapperString BDiscoveryOptionsScanPortsList { get; private set; }

        public PropertyWrapperString BDiscoveryOptionsOraclePortsList { get; private set; }

        public PropertyWrapperString BDiscoveryOptionsSQLPortsList { get; private set; }

        public PropertyWrapperString BDiscoveryOptionsV12NPortsList { get; private set; }

        public PropertyWrapperString BDiscoveryOptionsOracleVMPortsList { get; private set; }

        public PropertyWrapperBool BTargetAllowAgentDeployment { get; private set; }

        public PropertyWrapperBool BTargetAllowAdoption { get; private set; }

        /// <summary>
        /// Every property of the policy, its value the overriding one where set, else its default.
        /// </summary>
        public List<PropertyWrapper> AllProperties
        {
            // Returns the live list, so changes a caller makes to it are seen by OverrideValues.
            get { return m_AllProperties; }
        }

        /// <summary>
        /// The values set in place of the defaults.
        /// </summary>
        public IPropertyValueProvider ValueProvider
        {
            get { return m_ValueProvider; }
        }

        /// <summary>
        /// Sets the values of the provider in place of the defaults (or of values set before).
        /// </summary>
        public void OverrideValues(IPropertyValueProvider provider)
        {
            // Overrides apply in key order and replace earlier ones. For example, a provider
            // holding BBeaconDownloadInterval = "30" and Foo = "x" sets that property's
            // StringValue to "30". Foo is only recorded in ValueProvider.
            foreach (string key in provider.Keys)
            {
                string value = provider.GetValue(key);
                // The value is stored even where no property has this name, so ValueProvider can
                // hold more keys than AllProperties.
                m_ValueProvider.SetValue(key, value);
                PropertyWrapper property = m_AllProperties.Find(p => p.UniqueName == key);
                if (property != null)
                {
                    // The text is passed to the property's StringValue as it is; how that text
                    // becomes an int, bool or enum is decided by the property type.
                    property.StringValue = value;
                }
            }
        }

        /// <summary>
        /// Returns its argument, so the constructor can register a property and assign it in one
        /// expression.
        /// </summary>
        private T Add<T>(T property) where T : PropertyWrapper
        {
            m_AllProperties.Add(property);
            return property;
        }
    }
}
