using System;
using System.Collections.Generic;
using System.Linq;

namespace Welrotec.Web.Core.Models
{
    /// <summary>
    /// Helpers for the value ranges of model properties.
    /// </summary>
    public static class ModelMetadata_ValueRange
    {
        /// <summary>
        /// The display name of the value with the key, or null where the range holds no such value.
        /// </summary>
        public static string ByKey(IEnumerable<KeyValuePair<object, string>> valueRange, object key)
        {
            return valueRange.Where(v => Equals(Convert.ToInt64(v.Key), key == null ? (long?)null : Convert.ToInt64(key)))
                .Select(v => v.Value).FirstOrDefault();
        }
    }
}
