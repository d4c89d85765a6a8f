using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using GalveTix.Compliance.Database.API;

namespace Welrotec.Web.Logic.Services.VirtualMachines
{
    /// <summary>
    /// hack implementation.
    /// User wants the status liste from GalveTix.Compliance.Database.API.VMEnabledState enum 
    /// but without terminated.
    /// Therefore reuse static lookup implementation for the enum (m_StaticLookup), but waste the result. 
    /// </summary>
    class VMEnabledStateWithoutTerminatedLookupStrategy : ICustomValueRangeLookupStrategy
    {
        readonly IStaticValueRangeLookupStrategy m_StaticLookup;

        /// <summary>
        /// could be a list of keys that should be excluded in each concrete case
        /// but for the moment it's only about one concrete case.
        /// </summary>
        static readonly HashSet<int> _excludedStatusKeys = new HashSet<int>() { (int)VMEnabledState.Terminated };

        public VMEnabledStateWithoutTerminatedLookupStrategy(IStaticValueRangeLookupStrategy staticLookup)
        {
            // Rejecting null here means Lookup never dereferences a missing strategy.
            Ensure.ArgumentNotNull("staticLookup", staticLookup);
            m_StaticLookup = staticLookup;
        }

        public bool SupportsContextFreeLookup
        {
            get { return false; }
        }

        public IList<KeyValuePair<object, string>> Lookup()
        {
            // Each key must unbox to int for this filter, or the cast throws. ToList materialises
            // the result so callers get a fixed list.
            return m_StaticLookup
                .Lookup(typeof(VMEnabledState))
                .Where(t => !_excludedStatusKeys.Contains((int)t.Key))
                .ToList(); // ends deferred execution here
        }

        /// <summary>
        /// The metadata is ignored, so every context gets the same list without Terminated.
        /// </summary>
        public IList<KeyValuePair<object, string>> Lookup(ModelMetadata metadata)
        {
            return Lookup();
        }
    }
}
