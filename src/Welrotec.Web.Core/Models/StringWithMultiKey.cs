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

        /// <summary>
        /// Keys chosen from IDs with names, the names' default texts as the display values.
        /// </summary>
        public StringWithMultiKey(IEnumerable<T> keys, IEnumerable<GalveTix.Compliance.Database.API.NameIDInfoI18N> valueRange)
            : this(keys, valueRange.Select(i => new KeyValuePair<T, string>((T)(object)i.ID, i.DefaultValue)))
        {
        }

        public IEnumerable<T> Key { get; set; }

        public IList<KeyValuePair<T, string>> ValueRange { get; private set; }
    }
}
