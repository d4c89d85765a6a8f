/*
 * Builds the list of approved beacon version choices by taking the base lookup's list and putting
 * a new first entry with key -1 in front of it. That entry's text comes from the resource format
 * for the ApprovedBeaconVersion property of IMSettingsModel, filled with the first version's
 * label, or with an empty string when the base list is empty. Both Lookup overloads return the
 * same list, and the metadata overload ignores its argument.
 */
using Welrotec.Web.Data.ViewModels.Beacons;
using Welrotec.Web.Core;
using Welrotec.Web.Logic.Services.Beacons;
using System.Collections.Generic;
using Welrotec.Web.Core.Models;
using System.Linq;

namespace Welrotec.Web.Logic.Services.IMSettings
{
    public class IMSettingsBeaconVersionsRangeLookupStrategy : BeaconVersionsRangeLookupStrategy
    {
        /// <summary>
        /// Source of the resource format text, set once in the constructor and never null after it.
        /// </summary>
        private IResourceValueRangeLookupStrategy m_ResourceLookup;
        
        public IMSettingsBeaconVersionsRangeLookupStrategy(IResourceValueRangeLookupStrategy resourceLookup, IIMSettingsService imService) : base(imService)
        {
            Ensure.ArgumentNotNull("resourceLookup", resourceLookup);

            m_ResourceLookup = resourceLookup;
        }

        public override IList<KeyValuePair<object, string>> Lookup()
        {
            IList<KeyValuePair<object, string>> beaconVersions = base.Lookup();
            KeyValuePair<object, string> firstBeaconVersion = new KeyValuePair<object, string>();

            // Only the first returned entry's Value is used, as a composite format string whose
            // {0} receives the version label.
            var format = m_ResourceLookup.LookupForProperty(typeof(IMSettingsModel), typeof(string), "ApprovedBeaconVersion");
            
            if (beaconVersions.Count() > 0)
            {
                KeyValuePair<object, string> firstVersion = beaconVersions.First();
                // For example, if the first label is "7.1", the new entry is (-1, format with
                // "7.1" filled in).
                firstBeaconVersion = new KeyValuePair<object, string>(-1, string.Format(format[0].Value, firstVersion.Value));
            }
            else
                firstBeaconVersion = new KeyValuePair<object, string>(-1, string.Format(format[0].Value, string.Empty));

            // This inserts into the list returned by the base lookup rather than into a copy, so
            // that list must be writable.
            beaconVersions.Insert(0, firstBeaconVersion);
            return beaconVersions;
        }

        public override IList<KeyValuePair<object, string>> Lookup(System.Web.Mvc.ModelMetadata metadata)
        {
            return Lookup();
        }
    }
}
