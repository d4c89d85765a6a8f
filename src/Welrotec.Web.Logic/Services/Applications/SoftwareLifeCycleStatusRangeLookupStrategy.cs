using System;
using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Database.API;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Logic.Services.Applications
{
    /// <summary>
    /// Custom lookup strategy for populating session values for software lifecycle only.
    /// </summary>
    internal class SoftwareLifeCycleStatusRangeLookupStrategy : ICustomValueRangeLookupStrategy
    {
        private IResourceValueRangeLookupStrategy m_ResourceLookup;
        
        public SoftwareLifeCycleStatusRangeLookupStrategy(IResourceValueRangeLookupStrategy resourceLookup)
        {
            Ensure.ArgumentNotNull(@"resourceLookup", resourceLookup);
            m_ResourceLookup = resourceLookup;
        }

        /// <summary>
        /// A flag indicating that the enum lookup strategy does not support context free lookup. At present only the enums used by importer support context free lookup
        /// </summary>
        public bool SupportsContextFreeLookup { get { return false; } }

        /// <summary>
        /// Performs the lookup without requiring context - not supported in the class
        /// </summary>
        /// <returns></returns>
        public IList<KeyValuePair<object, string>> Lookup()
        {
            // Callers must check SupportsContextFreeLookup before calling. This strategy never
            // produces any values.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Performs the lookup and any expensive database caching work that may be required
        /// </summary>
        /// <returns></returns>
        public IList<KeyValuePair<object, string>> Lookup(System.Web.Mvc.ModelMetadata metadata)
        {
            // This delegates to the context-free overload, so it always throws
            // NotSupportedException and never reads the metadata.
            return Lookup();
        }
    }
}
