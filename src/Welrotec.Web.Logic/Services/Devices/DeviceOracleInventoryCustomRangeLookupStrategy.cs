/*
 * Supplies the options for a device inventory action filter. It takes the static value list for
 * RuleInventoryActionSummary and drops the entries whose keys are in a fixed exclusion set. The
 * metadata overload ignores the metadata and returns the same list.
 */
using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using GalveTix.Compliance.Database.API;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;

namespace Welrotec.Web.Logic.Services.Devices
{
    public class DeviceOracleInventoryCustomRangeLookupStrategy : ICustomValueRangeLookupStrategy
    {
        private IStaticValueRangeLookupStrategy _staticLookup;
        /// <summary>
        /// Keys removed from the lookup result; each entry's key is cast to int before it is
        /// checked against this set.
        /// </summary>
        private static readonly HashSet<int> _excludedRange = new HashSet<int> { 11, 12, 10 };
        public DeviceOracleInventoryCustomRangeLookupStrategy(IStaticValueRangeLookupStrategy staticLookup)
        {
            Ensure.ArgumentNotNull("staticLookup", staticLookup);

            this._staticLookup = staticLookup;
        }

        public bool SupportsContextFreeLookup
        {
            get { return false; }
        }

        public System.Collections.Generic.IList<System.Collections.Generic.KeyValuePair<object, string>> Lookup()
        {
            return _staticLookup.Lookup(typeof(RuleInventoryActionSummary)).Where(t => !_excludedRange.Contains((int)t.Key)).ToList();
        }

        public System.Collections.Generic.IList<System.Collections.Generic.KeyValuePair<object, string>> Lookup(ModelMetadata metadata)
        {
            return this.Lookup();
        }
    }
}
