/*
 * Builds the value list for a filter of applications tied to chosen licenses. Lookup reads the
 * LicenseIDs parameter from the filter attached to the model metadata and asks the applications
 * service for the applications of each license. It returns them sorted by full name as
 * SoftwareTitleID/FullName pairs. No context-free lookup is offered, and the class disposes the
 * applications service it is given.
 */
using System.Collections.Generic;
using System.Web.Mvc;
using Welrotec.Web.Core.Models;
using System.Linq;
using Welrotec.Web.Core;
using Welrotec.Web.Data.ViewModels;
using System;

namespace Welrotec.Web.Logic.Services.Applications
{
    public class ApplicationByLicenseRangeLookupStrategy : ICustomValueRangeLookupStrategy, IDisposable
    {
        /// <summary>
        /// Owned by this instance: Dispose disposes the service and clears the field.
        /// </summary>
        private IApplicationsService m_applicationService;

        public ApplicationByLicenseRangeLookupStrategy(IApplicationsService applicationService) {
            Ensure.ArgumentNotNull("ApplicationsService", applicationService);

            this.m_applicationService = applicationService;
        }

        public bool SupportsContextFreeLookup
        {
            get { return false; }
        }

        public IList<KeyValuePair<object, string>> Lookup()
        {
            // Only the metadata overload works here, as SupportsContextFreeLookup reports false.
            throw new NotSupportedException();
        }

        public IList<KeyValuePair<object, string>> Lookup(ModelMetadata metadata)
        {

            FilterParams filterParams = FilterParams.ExtractFilterParams(metadata);
            // If there are no filter parameters, or no LicenseIDs value, licenseIDs stays null and
            // the result is an empty list.
            var licenseIDs = filterParams == null ? null : filterParams.GetParamValue<List<KeyValueSet>>("LicenseIDs");

            var viewModels = new List<Data.ViewModels.Reports.ProductByLicense>();

            if (licenseIDs != null)
            {
                foreach (KeyValueSet singleKeyValue in licenseIDs)
                {
                    // A null entry is sent as license id -1. Results from each license are
                    // appended with no duplicate removal, so an application linked to two selected
                    // licenses appears twice.
                    viewModels.AddRange(m_applicationService.GetApplicationsForFilterByLicenseId(singleKeyValue?.Key ?? -1));
                }
            }
            
            IList<KeyValuePair<object, string>> list = viewModels.OrderBy(a => a.FullName).Select(a => new KeyValuePair<object, string>(a.SoftwareTitleID, a.FullName)).ToList();

            return list;
        }

        #region IDisposableELEMENTS

        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }


        /// <summary>
        /// Releases the service only when called from Dispose, not from the finalizer. Clearing the
        /// field makes repeat calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing && this.m_applicationService != null)
            {
                this.m_applicationService.Dispose();
                this.m_applicationService = null;
            }
        }

        ~ApplicationByLicenseRangeLookupStrategy()
        {
            this.Dispose(false);
        }

        #endregion IDisposable ELEMENTS
    }
}
