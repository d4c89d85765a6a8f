using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Logic.Services.Licenses
{
    /// <summary>
    /// Concrete implementation of <see cref="ICustomValueRangeLookupStrategy"/>
    ///  that knows how to look up the exemption reasons
    /// </summary>
    public class ExemptionReasonRangeLookupStrategy : ICustomValueRangeLookupStrategy
    {
        private ILicensesService m_LicenseService;
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="licenseService">the License Service instance</param>
        public ExemptionReasonRangeLookupStrategy(ILicensesService licenseService)
        {
            // A null service is rejected up front, so Lookup needs no check.
            Ensure.ArgumentNotNull("licenseService", licenseService);
            m_LicenseService = licenseService;
        }

        /// <summary>
        /// returns true since this class os execpted to return a lookup result without using the
        /// ModelMetData object
        /// </summary>
        public bool SupportsContextFreeLookup
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// get the list of exemtion reasons 
        /// </summary>
        /// <returns>A list of exemption reasons</returns>
        public System.Collections.Generic.IList<System.Collections.Generic.KeyValuePair<object, string>> Lookup()
        {
            // The reasons keep the order the service returns them in, since no sorting happens
            // here.
            var exemptionReasons = m_LicenseService.GetAllSoftwareLicenseExemptionReasons();
            // Each pair holds the reason ID and its text. ToList builds a new list on every call.
            var exemptionList = exemptionReasons.Select(exempt => new KeyValuePair<object, string>(exempt.SoftwareLicenseExemptionReasonID, exempt.ExemptionReason)).ToList();
            return exemptionList;
        }
        /// <summary>
        /// get the list of exemtion reasons 
        /// </summary>
        /// <param name="metadata"></param>
        /// <returns>A list of exemption reasons</returns>
        public System.Collections.Generic.IList<System.Collections.Generic.KeyValuePair<object, string>> Lookup(ModelMetadata metadata)
        {
            // The metadata is ignored, so both overloads return the same list.
            return Lookup();
        }
    }
}
