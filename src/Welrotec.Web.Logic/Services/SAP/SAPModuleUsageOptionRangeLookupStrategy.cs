using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels.SAP;

namespace Welrotec.Web.Logic.Services.SAP
{
    /// <summary>
    /// This class is responsible for returning the list of SAP module usage options
    /// </summary>
    public class SAPModuleUsageOptionRangeLookupStrategy : ICustomValueRangeLookupStrategy
    {
        private IResourceValueRangeLookupStrategy m_ResourceLookup;

        public SAPModuleUsageOptionRangeLookupStrategy(IResourceValueRangeLookupStrategy resourceLookup) : base()
        {
            Ensure.ArgumentNotNull("resourceLookup", resourceLookup);
            m_ResourceLookup = resourceLookup;
        }

        /// <summary>
        /// This lookup does not need filtering criteria to return the range
        /// </summary>
        public bool SupportsContextFreeLookup { get { return true; } }

        /// <summary>
        /// This method returns a list of values for the range
        /// </summary>
        /// <returns></returns>
        public IList<KeyValuePair<object, string>> Lookup()
        {
            // Keys are unboxed to int. The resource lookup must therefore return keys boxed as int
            // or as an int-based enum, or the cast throws InvalidCastException. Callers get the
            // numeric value rather than the enum member.
            IList<KeyValuePair<object, string>> moduleUsageLookupItems = m_ResourceLookup.LookupForEnum(typeof(SAPModuleUsageOption));
            return (from x in moduleUsageLookupItems
                    select new KeyValuePair<object, string>((int)x.Key, x.Value)
                            ).ToList();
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
