extern alias GalveTixDatabaseAPI;
using Welrotec.Beacon.Data;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.Resources.Beacons;
using Welrotec.Web.Data.ViewModels.DataFeeds;
using Welrotec.Web.Logic.Services.Beacons;
using GalveTix.Compliance.Database.API;
using System;
using System.Collections.Generic;
using System.Linq;
using Welrotec.Web.Logic.Services.IMSettings;

namespace Welrotec.Web.Logic.Services.DataInputs
{
    /// <summary>
    /// Builds the beacon download list. The approved version comes first under key -1, followed by
    /// every other version keyed by its PackageID.
    /// </summary>
    public class DownloadBeaconVersionsRangeLookupStrategy : ICustomValueRangeLookupStrategy
    {
        private IResourceValueRangeLookupStrategy m_ResourceLookup;
        private IIMSettingsService m_ImSettingsService;

        /// <summary>
        /// Constructs an instance of the DownloadBeaconVersionsRangeLookupStrategy class.
        /// </summary>
        /// <param name="resourceLookup"></param>
        /// <param name="imSettingsService"></param>
        public DownloadBeaconVersionsRangeLookupStrategy(IResourceValueRangeLookupStrategy resourceLookup, IIMSettingsService imSettingsService)
        {
            Ensure.ArgumentNotNull("resourceLookup", resourceLookup);
            m_ResourceLookup = resourceLookup;

            Ensure.ArgumentNotNull("imSettingsService", imSettingsService);
            m_ImSettingsService = imSettingsService;
        }

        /// <summary>
        /// Flag indicating whether this instance supports the context free lookup.
        /// </summary>
        /// <value>
        /// <c>true</c> if supports context free lookup; otherwise, <c>false</c>.
        /// </value>
        public bool SupportsContextFreeLookup
        {
            get { return true; }
        }

        /// <summary>
        /// Looks up available beacon versions for installation
        /// </summary>
        /// <returns>List of beacon versions available in DB.  Key = PackageId for unique identification of beacon versions, Value = Version</returns>
        public IList<KeyValuePair<object, string>> Lookup()
        {
            var beaconVersions = m_ImSettingsService.GetBeaconUpgradeVersions();
            int? approvedBeaconVersionID = m_ImSettingsService.GetApprovedBeaconVersionID();
            var latestVersion = beaconVersions.First();
            // As in the upgrade mode lookup, an empty version list throws. An ID of -1 selects the
            // latest version, and a null or unmatched ID makes First throw.
            var approvedVersion = approvedBeaconVersionID == -1 ? latestVersion : beaconVersions.First(v => v.PackageID == approvedBeaconVersionID);

            IList<KeyValuePair<object, string>> resourceText = m_ResourceLookup.LookupForProperty(typeof(DataFeedsModel), typeof(string), "DownloadBeaconVersions");
            // Only the first resource entry is used, and an empty list throws here. Its text gets
            // the approved version as {0}. Key -1 marks this entry, not a PackageID.
            KeyValuePair<object, string> approvedItem = new KeyValuePair<object, string>(-1, string.Format(resourceText[0].Value, BeaconVersionsRangeLookupStrategy.FormatVersionString(approvedVersion)));

            // This exclusion compares references. It relies on beaconVersions yielding the same
            // instance that was picked as approved, so that version is not listed twice.
            var nonApprovedVersions = beaconVersions.Where(version => (object)version != (object)approvedVersion);
            var kVpList = nonApprovedVersions.Select(v => new KeyValuePair<object, string>(v.PackageID, BeaconVersionsRangeLookupStrategy.FormatVersionString(v))).ToList();

            // Inserted after ToList so the approved entry always comes first, ahead of the
            // versions in service order.
            kVpList.Insert(0, approvedItem);

            return kVpList;
        }

        /// <summary>
        /// Implementation of lookup range entires for a specific property.  Since this lookup strategy doesn't support context,
        /// the Beacon upgrade versions available are found from the BeaconUpgradeVersion table
        /// </summary>
        /// <param name="metadata">MetaData for the current property View Model</param>
        /// <returns>List of Beacon versions available for installation</returns>
        public virtual IList<KeyValuePair<object, string>> Lookup(System.Web.Mvc.ModelMetadata metadata)
        {
            return Lookup();
        }
    }
}
