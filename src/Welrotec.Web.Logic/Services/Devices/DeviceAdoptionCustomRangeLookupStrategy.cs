/*
 * Supplies the RuleInventoryActionSummary values offered for device adoption: it takes the full
 * key and label range from the injected static lookup and drops four summary entries. Both Lookup
 * overloads return the same list, and the metadata overload ignores its argument. The strategy
 * reports that it does not support context-free lookup, even though the parameterless Lookup needs
 * no context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;

using GalveTix.Compliance.Database.API;

using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Logic.Services.Devices
{
    public class DeviceAdoptionCustomRangeLookupStrategy : ICustomValueRangeLookupStrategy
    {
        #region Fields
        /// <summary>
        /// Keys are stored as int so they can be compared with each looked-up pair's boxed key
        /// after an int cast; any value listed here is removed from the result.
        /// </summary>
        private static readonly HashSet<int> _excludedRange = new HashSet<int>(new[]
                                                                                   {
                                                                                       (int)RuleInventoryActionSummary.Any_Rule_Activity
                                                                                   ,	(int)RuleInventoryActionSummary.Any_Rule_Activity_Detailed
                                                                                   ,	(int)RuleInventoryActionSummary.Devices_With_No_Activity
                                                                                   ,	(int)RuleInventoryActionSummary.Devices
                                                                                   });

        private IStaticValueRangeLookupStrategy _staticLookup;
        #endregion

        #region Constructors
        public DeviceAdoptionCustomRangeLookupStrategy(IStaticValueRangeLookupStrategy staticLookup)
        {
            Welrotec.Web.Core.Ensure.ArgumentNotNull("staticLookup", staticLookup);
            _staticLookup = staticLookup;
        }
        #endregion

        #region ICustomValueRangeLookupStrategy Members

        /// <summary>
        /// A flag indicating that the lookup strategy does not support context free lookup
        /// </summary>
        public bool SupportsContextFreeLookup { get { return false; } }

        /// <summary>
        /// Performs the lookup and any expensive database caching work that may be required
        /// </summary>
        /// <returns></returns>
        public IList<KeyValuePair<object, string>> Lookup()
        {
            // Each key is unboxed with an int cast, so the static lookup must return keys that
            // unbox to int, or the cast throws InvalidCastException. The order of the result is
            // the order the static lookup returns.
            return _staticLookup.Lookup(typeof(RuleInventoryActionSummary)).Where(t => !_excludedRange.Contains((int)t.Key)).ToList();
        }

        /// <summary>
        /// A metadata-based signature for the lookup.
        /// </summary>
        /// <param name="metadata"></param>
        /// <returns></returns>
        public IList<KeyValuePair<object, string>> Lookup(ModelMetadata metadata)
        {
            return Lookup();
        }

        #endregion
    }
}
