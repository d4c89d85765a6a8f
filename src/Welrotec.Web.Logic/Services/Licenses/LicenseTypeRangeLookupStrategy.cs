using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using GalveTix.Compliance.Database.API;

namespace Welrotec.Web.Logic.Services.Licenses
{
    /// <summary>
    /// Concrete class implementation of <see cref="ICustomValueRangeLookupStrategy"/> 
    /// that knows how to retrieve the list of license types 
    /// </summary>
    public class LicenseTypeRangeLookupStrategy : ICustomValueRangeLookupStrategy
    {
        private ILicensesService m_licenseService;
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="licenseService">the License Service instance</param>
        public LicenseTypeRangeLookupStrategy(ILicensesService licenseService)
        {
            // A null service is rejected up front, so Lookup needs no check.
            Ensure.ArgumentNotNull("licenseService", licenseService);
            m_licenseService = licenseService;
        }

        /// <summary>
        /// returns false since this class os expected to return a lookup result with the
        /// modelmetadata object
        /// </summary>
        public bool SupportsContextFreeLookup
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// Not supported, since the license types are looked up with the model metadata
        /// </summary>
        /// <returns>Throws NotSupportedException</returns>
        public System.Collections.Generic.IList<System.Collections.Generic.KeyValuePair<object, string>> Lookup()
        {
            // Callers must check SupportsContextFreeLookup first, because this overload always
            // throws.
            throw new NotSupportedException();
        }

        /// <summary>
        /// get the list of license types 
        /// </summary>
        /// <param name="metadata"></param>
        /// <returns>A list of license types</returns>
        public System.Collections.Generic.IList<System.Collections.Generic.KeyValuePair<object, string>> Lookup(ModelMetadata metadata)
        {
            List<KeyValuePair<object, string>> licenseTypes = new List<KeyValuePair<object, string>>();
            // Types are returned only when the parent model is a LicenseEditModel. Any other
            // parent gives an empty list rather than an error.
            LicenseEditModel licenseModel = (metadata.GetParentModel() as LicenseEditModel);
            if (licenseModel != null)
            {
                // The service is queried only when a license model is present.
                NameIDInfoI18NCollection nameInfoCollection = m_licenseService.GetAllLicenseTypes();
                // Each pair holds the type ID and its display name, in the order the service
                // returns them.
                licenseTypes = nameInfoCollection.Select(r => new KeyValuePair<object, string>(r.ID, r.DisplayName)).ToList();
            }
            return licenseTypes;
        }
    }
}
