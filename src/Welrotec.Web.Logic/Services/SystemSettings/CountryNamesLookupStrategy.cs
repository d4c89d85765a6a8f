using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.Resources;

namespace Welrotec.Web.Logic.Services.SystemSettings
{
    /// <summary>
    /// Country name based value range lookup strategy. 
    /// </summary>
    public class CountryNamesLookupStrategy : ICustomValueRangeLookupStrategy
    {
        /// <summary>
        /// The only source of values, so the contents and order depend entirely on the settings
        /// service.
        /// </summary>
        private ISystemSettingsService m_SettingsService;

        /// <summary>
        /// Initializes a new instance of the <see cref="CountryNamesLookupStrategy"/> class.
        /// </summary>
        /// <param name="settingsService">Settings service</param>
        public CountryNamesLookupStrategy(ISystemSettingsService settingsService)
        {
            Ensure.ArgumentNotNull("settingsService", settingsService);
            m_SettingsService = settingsService;
        }

        /// <summary>
        /// Gets a value indicating whether the strategy supports context free lookups. If this value is <c>true</c>,
        /// the <see cref="Lookup()"/> method will return the values, otherwise the lookup has to be performed
        /// with the <see cref="Lookup(ModelMetadata)"/> method. 
        /// </summary>
        public bool SupportsContextFreeLookup
        {
            get { return true; }
        }

        /// <summary>
        /// Performs a lookup in a context free manner. 
        /// </summary>
        /// <returns>List of available value ranges</returns>
        public IList<KeyValuePair<object, string>> Lookup()
        {
            // The list is passed on as the service returns it, with no sorting, filtering or null
            // check here.
            return m_SettingsService.GetCountries();
        }

        /// <summary>
        /// Performs a lookup taking the current model metadata into account.
        /// </summary>
        /// <param name="metadata">Model metadata</param>
        /// <returns>List of available value ranges</returns>
        public IList<KeyValuePair<object, string>> Lookup(ModelMetadata metadata)
        {
            // The metadata is ignored, so every field gets the same country list.
            return Lookup();
        }
    }
}
