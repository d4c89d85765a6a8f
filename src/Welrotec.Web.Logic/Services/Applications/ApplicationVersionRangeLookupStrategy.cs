/*
 * Fills the version dropdown for the application chosen in a dependent field. It takes the
 * Application filter parameter from the model metadata and returns an empty list when none is
 * chosen. Otherwise it asks the applications service for that application's versions and returns
 * version id/name pairs sorted by version name. The parameterless lookup throws, so callers must
 * use the metadata overload, and disposal passes through to the applications service.
 */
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
    class ApplicationVersionRangeLookupStrategy : ICustomValueRangeLookupStrategy, IDisposable
    {
        private IApplicationsService m_applicationService;

        public ApplicationVersionRangeLookupStrategy(IApplicationsService applicationService)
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
        /// Drop down to display the versions available
        /// </summary>
        /// <param name="metadata">Dependent entity for the versian look up value</param>
        public IList<KeyValuePair<object, string>> Lookup(ModelMetadata metadata)
        {
            //when model is dependent to other model.
            FilterParams filterParams = FilterParams.ExtractFilterParams(metadata);
            KeyValueSet set = (filterParams == null) ? null : filterParams.GetParamValue<KeyValueSet>("Application");
            // Without a selected application the service is never called and the dropdown is
            // empty.
            if (set == null)
            {
                return new List<KeyValuePair<object, string>>();
            }
            // A Key of 0 is sent as -1; for example Key 5 queries versions for 5, while Key 0
            // queries with -1.
            return m_applicationService.GetApplicationVersionsForFilter(set.Key != 0 ? set.Key : -1)
                .OrderBy(v => v.VersionName).Select(v => new KeyValuePair<object, string>(v.VersionId, v.VersionName)).ToList();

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
                // The null check lets Dispose run more than once without disposing the service
                // twice.
                if (m_applicationService != null)
                {
                    m_applicationService.Dispose();
                    m_applicationService = null;
                }
            }
        }

        ~ApplicationVersionRangeLookupStrategy()
        {
            Dispose(false);
        }
    }
}
