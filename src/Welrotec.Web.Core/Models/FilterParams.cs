using System.Collections.Generic;
using System.Web.Mvc;

namespace Welrotec.Web.Core.Models
{
    /// <summary>
    /// The values of the other filters of a list, which narrow the value range of a filter's lookup.
    /// </summary>
    public class FilterParams
    {
        /// <summary>
        /// The key of the filter values among the additional values of a property's metadata.
        /// </summary>
        public const string MetadataKey = "FilterParams";

        private readonly IDictionary<string, object> m_Values;

        public FilterParams(IDictionary<string, object> values)
        {
            m_Values = values;
        }

        /// <summary>
        /// The filter values that the metadata carries, or null where it carries none.
        /// </summary>
        public static FilterParams ExtractFilterParams(ModelMetadata metadata)
        {
            object filterParams;
            if (metadata == null || !metadata.AdditionalValues.TryGetValue(MetadataKey, out filterParams))
            {
                return null;
            }
            return filterParams as FilterParams;
        }

        /// <summary>
        /// The value of a filter, or the default value where the filter has none of that type.
        /// </summary>
        public T GetParamValue<T>(string name)
        {
            object value;
            return m_Values.TryGetValue(name, out value) && value is T ? (T)value : default(T);
        }
    }
}
