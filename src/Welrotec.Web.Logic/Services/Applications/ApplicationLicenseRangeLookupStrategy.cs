/*
 * Builds the license dropdown for a form whose choices depend on another field. It reads the
 * LicenseType filter parameter from the model metadata, asks the license service for the matching
 * licenses and returns id/name pairs sorted by name. Only the metadata overload works; the
 * context-free one throws. Disposing the strategy also disposes the injected license service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Logic.Services.Licenses;

namespace Welrotec.Web.Logic.Services.Applications
{
    class ApplicationLicenseRangeLookupStrategy : ICustomValueRangeLookupStrategy, IDisposable
    {
        /// <summary>
        /// Owned by this strategy and set to null when it is disposed.
        /// </summary>
        private ILicensesService m_licensesService;

        public ApplicationLicenseRangeLookupStrategy(ILicensesService licensesService)
        {
            Ensure.ArgumentNotNull("LicencesService", licensesService);
            m_licensesService = licensesService;
        }

        public bool SupportsContextFreeLookup
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Not Applicable Because of Pre-condition
        /// </summary>
        public IList<KeyValuePair<object, string>> Lookup()
        {
            //When we are not dependent to any condition
            throw new NotImplementedException();
        }

        /// <summary>
        /// Drop down of Licenses available
        /// </summary>
        public IList<KeyValuePair<object, string>> Lookup(ModelMetadata metadata)
        {
            //when model is dependent to other model.
            FilterParams filterParams = FilterParams.ExtractFilterParams(metadata);
            // A missing filter and an unset LicenseType both fall back to -1; for example
            // LicenseType 2 passes 2, and no LicenseType passes -1.
            var licenseType = filterParams == null ? -1 : filterParams.GetParamValue<int?>("LicenseType") ?? -1;
            return m_licensesService.GetLicensesForFilter(licenseType)
                .OrderBy(x => x.LicenseName)
                .Select(x => new KeyValuePair<object, string>(x.LicenseId, x.LicenseName))
                .ToList();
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
                // This guard keeps a second Dispose call from disposing the service again.
                if (m_licensesService != null)
                {
                    m_licensesService.Dispose();
                    m_licensesService = null;
                }
            }
        }

        ~ApplicationLicenseRangeLookupStrategy()
        {
            Dispose(false);
        }
    }
}
