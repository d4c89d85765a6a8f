/*
 * Builds the list of beacon upgrade modes offered for selection, each paired with display text.
 * Lookup reads the upgrade versions and the approved version ID from the settings service and the
 * raw modes from the static table lookup for BeaconUpgradeMode. It then rewrites each mode's text.
 * The latest and approved modes get a version string filled into a resource format string. The
 * specific and do-not-upgrade modes use their resource text unchanged. The metadata overload
 * ignores its argument, so every caller gets the same list.
 */
using Welrotec.Beacon.Data;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.Resources.Beacons;
using Welrotec.Web.Logic.Properties;
using Welrotec.Web.Logic.Services.IMSettings;
using GalveTix.Compliance.Database.API;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;


namespace Welrotec.Web.Logic.Services.Beacons
{
    public class BeaconUpgradeModeRangeLookupStrategy : ICustomValueRangeLookupStrategy
    {
        /// <summary>
        /// Supplies the raw mode rows, which have integer keys and database text; only their keys
        /// are kept in the output.
        /// </summary>
        private IStaticValueRangeLookupStrategy m_StaticTableLookup;
        /// <summary>
        /// Source of the beacon versions and of the approved version ID. Both are read again on
        /// every Lookup call.
        /// </summary>
        private IIMSettingsService m_ImSettingsService;

        public BeaconUpgradeModeRangeLookupStrategy(IStaticValueRangeLookupStrategy staticTableLookup, IIMSettingsService imSettingsService)
        {
            Ensure.ArgumentNotNull("staticTableLookup", staticTableLookup);
            m_StaticTableLookup = staticTableLookup;

            Ensure.ArgumentNotNull("imSettingsService", imSettingsService);
            m_ImSettingsService = imSettingsService;
        }

        public bool SupportsContextFreeLookup
        {
            get { return true; }
        }

        public IList<KeyValuePair<object, string>> Lookup()
        {
            var beaconVersions = m_ImSettingsService.GetBeaconUpgradeVersions();
            int? approvedBeaconVersionID = m_ImSettingsService.GetApprovedBeaconVersionID();
            IList<KeyValuePair<object, string>> beaconUpgradeModesFromDb = m_StaticTableLookup.Lookup(typeof(BeaconUpgradeMode));
            // The version list and approved ID are fetched once and shared by every mode. The
            // original order of the modes is kept.
            var translatedBeaconUpgradeMode = beaconUpgradeModesFromDb.Select(m => TranslateModeForPresentation(m, beaconVersions, approvedBeaconVersionID)).ToList();
            return translatedBeaconUpgradeMode;
        }

        public IList<KeyValuePair<object, string>> Lookup(ModelMetadata metadata)
        {
            return Lookup();
        }

        private static KeyValuePair<object, string> TranslateModeForPresentation(KeyValuePair<object, string> dbMode, IEnumerable<Welrotec.Beacon.Data.BeaconUpgradeVersion> beaconVersions, int? approvedBeaconVersionID)
        {
            //Get most recent beacon version and approved version.
            var latestVersion = beaconVersions.First();
            // An approved ID of -1 falls back to the latest version. Otherwise, if no version has
            // a matching PackageID, First throws InvalidOperationException. An empty version list
            // makes the First call above throw.
            var approvedVersion = approvedBeaconVersionID == -1 ? latestVersion : beaconVersions.First(v => v.PackageID == approvedBeaconVersionID);

            // Set Output strings sourced from resource file
            string latestModeValue = Resources.BeaconUpgradeMode_UseTheLatest;
            string approvedModeValue = Resources.BeaconUpgradeMode_UseApproved;
            string specificModeValue = Resources.BeaconUpgradeMode_ChooseSpecific;
            string doNotUpgradeModeValue = Resources.BeaconUpgradeMode_DoNotUpgrade;

            string translatedModeValue = string.Empty;
            // Unboxing requires the key to be a boxed int; any other key type throws
            // InvalidCastException.
            int modeID = (int)dbMode.Key;

            // A mode ID that matches none of the four cases keeps an empty display string but is
            // still returned.
            switch (modeID)
            {
                case BeaconUpgradeMode.UPGRADE_TO_LATEST:
                    translatedModeValue = string.Format(latestModeValue, BeaconVersionsRangeLookupStrategy.FormatVersionString(latestVersion));
                    break;

                case BeaconUpgradeMode.UPGRADE_TO_APPROVED:
                    translatedModeValue = string.Format(approvedModeValue, BeaconVersionsRangeLookupStrategy.FormatVersionString(approvedVersion));
                    break;

                case BeaconUpgradeMode.UPGRADE_TO_SPECIFIC:
                    translatedModeValue = specificModeValue;
                    break;

                case BeaconUpgradeMode.DO_NOT_UPGRADE:
                    translatedModeValue = doNotUpgradeModeValue;
                    break;
            }

            return new KeyValuePair<object, string>(modeID, translatedModeValue); 
        }
    }
}
