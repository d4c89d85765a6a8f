using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Database.API;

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

        /// <summary>
        /// A key chosen from IDs with names, the names' default texts as the display values.
        /// </summary>
        public StringWithKey(T key, IEnumerable<NameIDInfoI18N> valueRange)
            : this(key, valueRange.Select(i => new KeyValuePair<T, string>((T)(object)i.ID, i.DefaultValue)))
        {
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
