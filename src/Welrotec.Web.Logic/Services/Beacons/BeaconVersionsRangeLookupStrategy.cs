using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Welrotec.Beacon.Data;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.Resources.Beacons;
using Welrotec.Web.Logic.Services.IMSettings;

namespace Welrotec.Web.Logic.Services.Beacons
{
    /// <summary>
    /// Lists beacon upgrade packages as PackageID with a display string. The metadata is never used
    /// as a filter.
    /// </summary>
    public class BeaconVersionsRangeLookupStrategy : ICustomValueRangeLookupStrategy
    {
        private IIMSettingsService m_imService;

        public BeaconVersionsRangeLookupStrategy(IIMSettingsService imService)
        {
            Ensure.ArgumentNotNull("imService", imService);
            m_imService = imService;
        }

        public bool SupportsContextFreeLookup
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Lookup to initialy fetch the range lookup without any filters from the metadata.
        /// </summary>
        public virtual IList<KeyValuePair<object, string>> Lookup()
        {
            BeaconUpgradeVersionList upgrades = m_imService.GetBeaconUpgradeVersions();
            return upgrades.Select(v => new KeyValuePair<object, string>(v.PackageID, FormatVersionString(v))).ToList();
        }

        /// <summary>
        /// Lookup the Beacon Version list; the model metadata is not used as a filter
        /// </summary>
        public virtual IList<KeyValuePair<object, string>> Lookup(ModelMetadata metadata)
        {
            // Because this overload delegates, overriding Lookup() also changes what it returns
            // unless this overload is overridden too.
            return Lookup();
        }

        /// <summary>
        /// Formats the version string along with the build number
        /// </summary>
        public static string FormatVersionString(BeaconUpgradeVersion upgrade)
        {
            // The format string receives the friendly version as argument 0 and the build number
            // as argument 1.
            string formatString = IMSettingsModel.BeaconVersionFormatString;

            // A null or empty build number yields the friendly version alone, so no empty build
            // part is shown.
            if (!string.IsNullOrEmpty(upgrade.BuildNumberString))
            {
                return string.Format(formatString, upgrade.FriendlyVersionString, upgrade.BuildNumberString);
            }
            else
            {
                return upgrade.FriendlyVersionString;
            }
        }
    }
}
