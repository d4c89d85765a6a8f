/*
 * Supplies the value range for the agent upgrade version setting as pairs of version string and
 * display text, taken from IIMSettingsService.GetAgentUpgradeVersions. It reports no context-free
 * support, and the metadata overload ignores its argument.
 */
using System.Collections.Generic;
using System.Linq;
using Autofac;
using Welrotec.Beacon.Data;
using Welrotec.Beacon.Data.PolicyModel;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.Resources.Beacons;
using GalveTix.Compliance.Database.API;

namespace Welrotec.Web.Logic.Services.IMSettings
{
    public class IMSettingsAgentUpgradeVersionsRangeLookupStrategy : ICustomValueRangeLookupStrategy
    {
        private IIMSettingsService _imService;

        public IMSettingsAgentUpgradeVersionsRangeLookupStrategy(IIMSettingsService imService)
        {
            // A null service fails here rather than at the first Lookup call.
            Ensure.ArgumentNotNull("imService", imService);
            _imService = imService;
        }

        public bool SupportsContextFreeLookup
        {
            get { return false; }
        }

        public IList<KeyValuePair<object, string>> Lookup()
        {
            var versions = _imService.GetAgentUpgradeVersions();

            // Update the first entry, which is the latest version, with a constructed name based on the friendly version.
            var latestVersion = versions.FirstOrDefault();

            // An empty version list skips the rename and yields an empty range.
            if (latestVersion != null)
            {
                latestVersion.DisplayVersionString = string.Format(IMSettingsModel.LatestAgentUpgrageVersionFormatString, latestVersion.FriendlyVersionString);
            }

            // The key is the friendly version and the shown text is the display string, so the
            // first pair shows the formatted name set above.
            return versions.Select(v => new KeyValuePair<object, string>(v.FriendlyVersionString, v.DisplayVersionString)).ToList();
        }

        public IList<KeyValuePair<object, string>> Lookup(System.Web.Mvc.ModelMetadata metadata)
        {
            return Lookup();
        }
    }
}
