using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels.Reports;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using System.Data;

namespace Welrotec.Web.Logic.Services.Applications
{
    /// <summary>
    /// prework to add support for publisher list
    /// </summary>
    internal class ApplicationPublisherRangeLookupStrategy : ICustomValueRangeLookupStrategy
    {
        #region Private Fields
        /// <summary>
        /// This strategy owns the service: Dispose disposes it and clears the field.
        /// </summary>
        private IApplicationsService m_applicationService;

        /// <summary>
        /// Creates a new <see cref="ApplicationPublisherRangeLookupStrategy"/>.
        /// </summary>
        /// <param name="applicationService"> The application service</param>
        public ApplicationPublisherRangeLookupStrategy(IApplicationsService applicationService)
        {
            Ensure.ArgumentNotNull("ApplicationsService", applicationService);

            m_applicationService = applicationService;
        }
        #endregion

        #region ICustomValueRangeLookupStrategy Implementation
        /// <summary>
        /// Gets a flag to indicate whether the strategy supports context-free lookup, that is, calls to <see cref="Lookup()"/>.
        /// </summary>
        public bool SupportsContextFreeLookup => true;

        /// <summary>
        /// Returns a list of key-value pairs that will be used as the value range (suitable for an auto-completion lookup strategy)
        /// </summary>
        /// <returns>A list of key-value pairs</returns>
        public IList<KeyValuePair<object, string>> Lookup()
        {
            // Publishers are sorted by name, keyed by publisher id and shown by name. ToList runs
            // the query now, so the result does not depend on the service after it is disposed.
            return 
                m_applicationService.GetPublishersForFilter()
                .OrderBy(p => p.PublisherName)
                .Select(p => new KeyValuePair<object, string>(p.PublisherId, p.PublisherName))
                .ToList();
        }

        /// <summary>
        /// Returns a list of key-value pairs that will be used as the value range (suitable for a context-aware look strategy)
        /// </summary>
        /// <param name="metadata">The metadata instance holding the necessary context</param>
        /// <returns>A list of key-value pairs</returns>
        public IList<KeyValuePair<object, string>> Lookup(ModelMetadata metadata)
        {
            // The metadata is ignored, so the context-aware lookup returns the same list as the
            // context-free one.
            return Lookup();
        }
        #endregion

        #region IDisposable implementation

        /// <summary>
        /// Dispose implementation
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Suppressing finalisation stops the finaliser from running Dispose(false) after an
            // explicit dispose.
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
                m_applicationService.Dispose();
                // Clearing the field makes a second Dispose call a no-op through the null check
                // above.
                m_applicationService = null; // Some DI containers will get horribly confused by this.
            }
        }

        /// <summary>
        /// Destructor, called by the .NET framework's Garbage Collector
        /// </summary>
        ~ApplicationPublisherRangeLookupStrategy()
        {
            // Passes false, so the managed service is never touched during finalisation.
            Dispose(false);
        }
        #endregion
    }
}
