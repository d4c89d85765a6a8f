/*
 * Produces the application dropdown that depends on the selected publisher. The Publisher filter
 * parameter from the model metadata supplies the key passed to the applications service, and the
 * results become id/name pairs sorted by application name. The context-free lookup throws, which
 * SupportsContextFreeLookup reports by returning false. The strategy disposes the applications
 * service it was given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;

namespace Welrotec.Web.Logic.Services.Applications
{
    class ApplicationRangeLookupStrategy : ICustomValueRangeLookupStrategy, IDisposable
    {
        /// <summary>
        /// Owned service, released and set to null in Dispose(true).
        /// </summary>
        private IApplicationsService m_applicationService;

        public ApplicationRangeLookupStrategy(IApplicationsService applicationService)
        {
            Ensure.ArgumentNotNull("ApplicationsService", applicationService);
            m_applicationService = applicationService;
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
            //When we are not dependent to any condition
            throw new NotImplementedException();
        }

        /// <summary>
        /// Drop down of applications, filtered by the selected publisher.
        /// </summary>
        /// <param name="metadata">Holds to other metadata in which ur depended, if any</param>
        public IList<KeyValuePair<object, string>> Lookup(ModelMetadata metadata)
        {
            //when model is dependent to other model.
            FilterParams filterParams = FilterParams.ExtractFilterParams(metadata);
            // Publisher is read as a KeyValueSet, and only its Key is used below.
            KeyValueSet set = (filterParams == null) ? null : filterParams.GetParamValue<KeyValueSet>("Publisher");

            // With no publisher selected, -1 is passed. A selected publisher passes its Key
            // unchanged, so a Key of 0 is sent as 0, unlike the version and edition strategies,
            // which map 0 to -1.
            return m_applicationService.GetApplicationsForFilter(set != null ? set.Key : -1)
                .OrderBy(a => a.ApplicationName).Select(a => new KeyValuePair<object, string>(a.ApplicationId, a.ApplicationName)).ToList();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_applicationService != null)
                {
                    m_applicationService.Dispose();
                    m_applicationService = null;
                }
            }
        }

        ~ApplicationRangeLookupStrategy()
        {
            Dispose(false);
        }
    }
}
