using System.Collections.Generic;
using System.Linq;

namespace Welrotec.Web.Core.Models
{
    /// <summary>
    /// Several keys chosen from a range of keys with their display values; the display value is
    /// the chosen keys' values, joined.
    /// </summary>
    /// <typeparam name="T">The type of the keys.</typeparam>
    public class StringWithMultiKey<T> : StringWithKey
    {
        public StringWithMultiKey(IEnumerable<T> keys, IEnumerable<KeyValuePair<T, string>> valueRange)
        {
            Key = keys.ToList();
            ValueRange = valueRange.ToList();
            Value = string.Join(", ", ValueRange.Where(p => Key.Contains(p.Key)).Select(p => p.Value));
        }

        public IEnumerable<T> Key { get; set; }

        public IList<KeyValuePair<T, string>> ValueRange { get; private set; }
    }
}
