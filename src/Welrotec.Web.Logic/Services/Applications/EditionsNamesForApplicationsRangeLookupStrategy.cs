/*
 * Builds the edition dropdown for one or more applications selected in a dependent field. The
 * Application filter parameter may hold a KeyValueSetCollection or a single KeyValueSet, and each
 * form calls a different GetApplicationEditionsForFilter overload. No selection yields an empty
 * list. Each entry uses the edition name as both value and text, sorted by name. The context-free
 * lookup throws, and disposal disposes the applications service.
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
    class EditionsNamesForApplicationsRangeLookupStrategy : ICustomValueRangeLookupStrategy, IDisposable
    {
        private IApplicationsService m_applicationService;

        public EditionsNamesForApplicationsRangeLookupStrategy(IApplicationsService applicationService)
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
        /// Drop down of Edition available which is depended upon the Applications.
        /// </summary>
        public IList<KeyValuePair<object, string>> Lookup(ModelMetadata metadata)
        {
            //when model is dependent to other model.
            FilterParams filterParams = FilterParams.ExtractFilterParams(metadata);

            // At most one of appsID or applicationID ends up set, and the branch below is chosen
            // from which one it is; neither is set when no Application value is present.
            KeyValueSetCollection appsID = null;
            KeyValueSet applicationID = null;
            List<KeyValuePair<object, string>> apps = null;
            int[] appsIDs = null; ;

            if (filterParams != null && filterParams.GetParamValue<object>("Application") != null)
            {
                // The runtime type is matched by its simple type name rather than by
                // assignability, so a subclass of KeyValueSetCollection would take the
                // single-value branch.
                if (filterParams.GetParamValue<object>("Application").GetType().Name == (typeof(KeyValueSetCollection)).Name)
                {
                    appsID = filterParams.GetParamValue<KeyValueSetCollection>("Application");
                    appsIDs = appsID.Select(p => p.Key).ToArray();
                }
                else
                {
                    applicationID = (filterParams == null) ? null : filterParams.GetParamValue<KeyValueSet>("Application");
                }
            }

            if (appsID != null)
            {
                // An empty collection still reaches the service, as an empty id array. The value
                // of each pair is EditionName rather than an id, so the field's selected value is
                // the edition name.
                apps = m_applicationService.GetApplicationEditionsForFilter(appsIDs.ToArray())
                       .OrderBy(v => v.EditionName).Select(v => new KeyValuePair<object, string>(v.EditionName, v.EditionName)).ToList();
            }
            else if (applicationID == null)
            {
                apps = new List<KeyValuePair<object, string>>();
            }
            else
            {
                // As with versions, a Key of 0 is sent as -1; for example Key 4 queries editions
                // for application 4.
                apps = m_applicationService.GetApplicationEditionsForFilter(applicationID.Key != 0 ? applicationID.Key : -1)
                            .OrderBy(v => v.EditionName).Select(v => new KeyValuePair<object, string>(v.EditionName, v.EditionName)).ToList();
            }

            return apps;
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

        ~EditionsNamesForApplicationsRangeLookupStrategy()
        {
            Dispose(false);
        }
    }
}
