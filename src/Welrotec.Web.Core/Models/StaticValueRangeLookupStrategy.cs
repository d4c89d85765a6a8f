using System;
using System.Collections.Generic;
using System.Linq;

namespace Welrotec.Web.Core.Models
{
    /// <summary>
    /// The value ranges of enums, with the display names that the data resources give their values.
    /// </summary>
    public class StaticValueRangeLookupStrategy : IStaticValueRangeLookupStrategy
    {
        private readonly IResourceValueRangeLookupStrategy m_ResourceLookup;

        public StaticValueRangeLookupStrategy(IResourceValueRangeLookupStrategy resourceLookup)
        {
            Ensure.ArgumentNotNull("resourceLookup", resourceLookup);
            m_ResourceLookup = resourceLookup;
        }

        public IList<KeyValuePair<object, string>> Lookup(Type staticType, Func<object, bool> include = null, IComparer<string> order = null)
        {
            Ensure.ArgumentNotNull("staticType", staticType);
            if (!staticType.IsEnum)
            {
                throw new NotSupportedException("No static value range for " + staticType.FullName + ".");
            }
            IEnumerable<KeyValuePair<object, string>> values = m_ResourceLookup.LookupForEnum(staticType)
                .Where(v => include == null || include(v.Key));
            if (order != null)
            {
                values = values.OrderBy(v => v.Value, order);
            }
            return values.ToList();
        }
    }
}
