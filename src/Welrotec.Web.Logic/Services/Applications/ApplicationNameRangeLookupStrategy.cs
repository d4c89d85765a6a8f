using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.Reports;

namespace Welrotec.Web.Logic.Services.Applications
{
    /// <summary>
    /// Allows the user to search application name with the help of a custom value range lookup strategy
    /// </summary>
    internal class ApplicationNameRangeLookupStrategy : ICustomValueRangeLookupStrategy
    {
        #region Fields
        private IApplicationsService m_applicationService;

        /// <summary>
        /// Creates a new <see cref="ApplicationNameRangeLookupStrategy"/>.
        /// </summary>
        /// <param name="applicationService"> The application service </param>
        public ApplicationNameRangeLookupStrategy(IApplicationsService applicationService)
        {
            Ensure.ArgumentNotNull("ApplicationsService", applicationService);

            m_applicationService = applicationService;
        }
        #endregion

        #region ICustomValueRangeLookupStrategy Implementation
        /// <summary>
        /// Gets a flag to indicate whether the strategy supports context-free lookup, that is, calls to <see cref="Lookup()"/>.
        /// </summary>
        public bool SupportsContextFreeLookup => false;

        /// <summary>
        /// Returns a list of key-value pairs that will be used as the value range (suitable for an auto-completion lookup strategy)
        /// </summary>
        /// <returns>A list of key-value pairs</returns>
        public IList<KeyValuePair<object, string>> Lookup()
        {
            // Not supported
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Returns a list of key-value pairs that will be used as the value range (suitable for a context-aware look strategy)
        /// </summary>
        /// <param name="metadata">The metadata instance holding the necessary context</param>
        /// <returns>A list of key-value pairs</returns>
        public IList<KeyValuePair<object, string>> Lookup(ModelMetadata metadata)
        {
            var filterParams = FilterParams.ExtractFilterParams(metadata);
            // "PublisherName" is read as a key-value pair, and only its Key is used.
            var publisherName = filterParams?.GetParamValue<KeyValueSet>("PublisherName");

            // A missing pair is sent as -1, while a Key of 0 passes through unchanged, unlike in
            // the edition strategy. Key and display text are both the application name, so the
            // chosen value filters by name.
            return
                m_applicationService.GetApplicationsForFilter(publisherName != null ? publisherName.Key : -1).OrderBy(a => a.ApplicationName)
                    .Select(a => new KeyValuePair<object, string>(a.ApplicationName, a.ApplicationName))
                    .ToList();
        }
        #endregion

        #region IDisposable implementation

        /// <summary>
        /// Dispose implementation
        /// </summary>
        public void Dispose()
        {
            // Dispose(true) releases the service. The finalizer is then suppressed because it has
            // nothing left to do.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose the any created session object
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // Run only if this instance is being disposed rather than finalized
            if (disposing && m_applicationService != null)
            {
                // The strategy owns the injected service, so disposing the strategy ends that
                // service's use as well.
                m_applicationService.Dispose();
                m_applicationService = null; // Some DI containers will get horribly confused by this.
            }
        }

        /// <summary>
        /// Destructor, called by the .NET framework's Garbage Collector
        /// </summary>
        ~ApplicationNameRangeLookupStrategy()
        {
            // Passing false skips the service, which may already have been finalized.
            Dispose(false);
        }
        #endregion
    }
}
