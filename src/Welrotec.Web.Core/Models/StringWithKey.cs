using System.Collections.Generic;
using System.Linq;

namespace Welrotec.Web.Core.Models
{
    /// <summary>
    /// A key with its display value, and the range of keys and values that it is chosen from.
    /// </summary>
    /// <typeparam name="T">The type of the key.</typeparam>
    public class StringWithKey<T> : StringWithKey
    {
        public StringWithKey(T key, IEnumerable<KeyValuePair<T, string>> valueRange)
        {
            Key = key;
            ValueRange = valueRange.ToList();
            Value = ValueRange.Where(p => Equals(p.Key, key)).Select(p => p.Value).FirstOrDefault();
        }

        public StringWithKey(T key, string value)
        {
            Key = key;
            Value = value;
            ValueRange = new List<KeyValuePair<T, string>>();
        }

        public T Key { get; set; }

        public IList<KeyValuePair<T, string>> ValueRange { get; private set; }
    }
}
