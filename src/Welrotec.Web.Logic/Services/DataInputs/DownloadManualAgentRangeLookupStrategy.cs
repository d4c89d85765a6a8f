extern alias GalveTixDatabaseAPI;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.Resources.Beacons;
using Welrotec.Web.Logic.Services.IMSettings;
using GalveTix.Compliance.Database.API;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;

namespace Welrotec.Web.Logic.Services.DataInputs
{
    public class DownloadManualAgentRangeLookupStrategy : ICustomValueRangeLookupStrategy
    {
        private IIMSettingsService m_IMSettingsService;

        /// <summary>
        /// Constructs an instance of the DownloadManualAgentRangeLookupStrategy class.
        /// </summary>
        /// <param name="imSettingsService"></param>
        public DownloadManualAgentRangeLookupStrategy(IIMSettingsService imSettingsService)
        {
            Ensure.ArgumentNotNull("imSettingsService", imSettingsService);
            m_IMSettingsService = imSettingsService;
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
        /// Looks up available Manual Agents to download for installation.
        /// </summary>
        /// <returns>A list of manual agents available for download.  Key = AvailablePackageId.  Value = Version number to display.</returns>
        public IList<KeyValuePair<object, string>> Lookup()
        {
            IEnumerable<AvailablePackage> manualAgents = m_IMSettingsService.GetAvailableManualAgents();
            // Key is AvailablePackageID. Entries keep the order returned by the service.
            return manualAgents.Select(ag => new KeyValuePair<object, string>(ag.AvailablePackageID, FormatVersionString(ag))).ToList();
        }

        /// <summary>
        /// The label is the version, the build when present, and the file name taken from FullName.
        /// A null FullName throws NullReferenceException.
        /// </summary>
        private string FormatVersionString(AvailablePackage agent)
        {
            // Parse filename from full name
            int slash = agent.FullName.LastIndexOf('/');
            // Takes the text after the last '/': "pkgs/x/agent.msi" gives "agent.msi". With no
            // slash, or a trailing slash, the file name is empty, not the full name.
            string filename = slash >= 0 ? agent.FullName.Substring(slash + 1) : string.Empty;

            // Fix up: Sometimes Build is missing.  Omit it from the display in this case.
            if (!string.IsNullOrWhiteSpace(agent.Build))
            {
                // The build format takes three arguments: version, build, file name. A
                // whitespace-only build counts as missing.
                return string.Format(IMSettingsModel.ManualAgentVersionBuildFormatString, agent.Version, agent.Build, filename);
            }
            else
            {
                // The format without build takes two arguments: version, file name.
                return string.Format(IMSettingsModel.ManualAgentVersionFormatString, agent.Version, filename);
            }
        }

        /// <summary>
        /// Implementation of lookup range entires for a specific property.  Since this lookup strategy doesn't support context,
        /// the AvailablePackage table is consulted to return the available manual Agents to download.
        /// </summary>
        /// <param name="metadata">MetaData for the current property View Model</param>
        /// <returns></returns>
        public virtual IList<KeyValuePair<object, string>> Lookup(ModelMetadata metadata)
        {
            return Lookup();
        }
    }
}
