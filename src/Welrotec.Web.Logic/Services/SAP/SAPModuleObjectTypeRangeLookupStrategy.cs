using GalveTix.Compliance.Database.API;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Logic.Services.SAP
{
    /// <summary>
    /// This class is responsible for returning the list of SAP object types
    /// </summary>
    public class SAPModuleObjectTypeRangeLookupStrategy : ICustomValueRangeLookupStrategy
    {
        private ISAPService m_SAPService;

        public SAPModuleObjectTypeRangeLookupStrategy(ISAPService sapService) : base()
        {
            Ensure.ArgumentNotNull("sapService", sapService);
            m_SAPService = sapService;
        }

        /// <summary>
        /// This lookup uses filtering criteria to return the range
        /// </summary>
        public bool SupportsContextFreeLookup { get { return false; } }

        /// <summary>
        /// This method returns a list of values for the range
        /// </summary>
        /// <returns></returns>
        public IList<KeyValuePair<object, string>> Lookup()
        {
            List<KeyValuePair<object, string>> pairs = new List<KeyValuePair<object, string>>();
            // The service result is cached per culture, so the display names follow the current
            // culture.
            NameIDInfoI18NCollection objTypes = m_SAPService.GetAllSAPObjectTypes();
            // Object type ID 4 is always left out. The remaining types keep the service order and
            // are keyed by their numeric ID rather than by name.
            pairs = objTypes.Where(r => r.ID != 4).Select(r => new KeyValuePair<object, string>(r.ID, r.DisplayName)).ToList();
            return pairs;
        }

        /// <summary>
        /// This method returns a list of values for the range
        /// </summary>
        /// <returns></returns>
        public IList<KeyValuePair<object, string>> Lookup(ModelMetadata metadata)
        {
            // The metadata is ignored, so this overload returns the same list as the parameterless
            // one.
            return Lookup();
        }
    }
}
