/*
 * Builds the two-entry option list for choosing a master configuration file version, pairing each
 * choice's integer enum value with a display label. Labels are resource format strings, filled in
 * with version numbers from the settings service. Both Lookup overloads return the same list, and
 * the metadata argument is ignored.
 */
using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using GalveTix.Compliance.Database.API;
using System;
using System.Collections.Generic;
using System.Web.Mvc;
using Welrotec.Web.Data.ViewModels.Beacons;

namespace Welrotec.Web.Logic.Services.IMSettings
{
    public class IMSettingsMasterConfigurationFileSelectionRangeLookupStrategy : ICustomValueRangeLookupStrategy
    {
        const string AUTHORIZEDVERSIONSTR = "InventoryARLOptionState";

        private IResourceValueRangeLookupStrategy m_ResourceLookup;
        private IIMSettingsService m_imService;

        public IMSettingsMasterConfigurationFileSelectionRangeLookupStrategy(IIMSettingsService imService)
        {
            Ensure.ArgumentNotNull("imService", imService);
            this.m_imService = imService;
            // The resolver supplies the default resource lookup; the two-argument constructor
            // chains here first and then replaces it with the given instance.
            this.m_ResourceLookup = DependencyResolver.Current.GetService<IResourceValueRangeLookupStrategy>();
        }

        public IMSettingsMasterConfigurationFileSelectionRangeLookupStrategy(IResourceValueRangeLookupStrategy resourceLookup, IIMSettingsService imService) : this(imService)
        {
            Ensure.ArgumentNotNull("resourceLookup", resourceLookup);
            this.m_ResourceLookup = resourceLookup;
        }

        public bool SupportsContextFreeLookup
        {
            get
            {
                return false;
            }
        }

        public IList<KeyValuePair<object, string>> Lookup()
        {
            IList<KeyValuePair<object, string>> list = new List<KeyValuePair<object, string>>();
            var latestVersion = m_imService.GetLatestMasterConfigrationFileVersion();
            var selection = m_imService.GetMasterConfigurationFileSelection();
            var values = m_ResourceLookup.LookupForProperty(typeof(IMSettingsModel), typeof(string), AUTHORIZEDVERSIONSTR);
            // The resource lookup must return at least two entries: index 1 labels the latest
            // version and index 0 the previous one.
            list.Add(new KeyValuePair<object, string>((int)MasterConfigurationFileSelectionEnum.LatestVersion, String.Format(values[1].Value, latestVersion)));
            // A stored revision of zero or below falls back to the latest version, so revision 0
            // with latest 7 shows 7 in both labels.
            list.Add(new KeyValuePair<object, string>((int)MasterConfigurationFileSelectionEnum.PreviousVersion, String.Format(values[0].Value, (selection.Revision > 0) ? selection.Revision : latestVersion)));

            return list;
        }

        public virtual IList<KeyValuePair<object, string>> Lookup(ModelMetadata metadata)
        {
            return Lookup();
        }
    }
}
