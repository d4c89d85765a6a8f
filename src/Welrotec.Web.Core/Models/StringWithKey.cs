using System;
using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.API;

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

        /// <summary>
        /// A key chosen from a value range whose keys are of another type, such as enum values.
        /// </summary>
        public StringWithKey(T key, IEnumerable<KeyValuePair<object, string>> valueRange)
            : this(key, valueRange.Select(p => new KeyValuePair<T, string>(ConvertKey(p.Key), p.Value)))
        {
        }

        /// <summary>
        /// A key chosen from rows, the key and the display value read from the named columns.
        /// </summary>
        public StringWithKey(T key, IEnumerable<DatabaseObject> rows, string keyField, string valueField)
            : this(key, rows.Select(r => new KeyValuePair<T, string>(ConvertKey(r[keyField]), Convert.ToString(r[valueField]))))
        {
        }

        public StringWithKey(T key)
            : this(key, (string)null)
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

        /// <summary>
        /// The keys that may be chosen, with their display values.
        /// </summary>
        public IEnumerable<KeyValuePair<object, string>> PossibleValues
        {
            get { return ValueRange.Select(p => new KeyValuePair<object, string>(p.Key, p.Value)); }
        }

        /// <summary>
        /// The key as text, as a value of the key is stored.
        /// </summary>
        public override string ToString()
        {
            return Key == null ? null : Convert.ToString(Key, System.Globalization.CultureInfo.InvariantCulture);
        }

        private static T ConvertKey(object key)
        {
            if (key == null || key is T)
            {
                return (T)key;
            }
            return (T)Convert.ChangeType(key is Enum ? Convert.ToInt64(key) : key, Conversion.GetPrimitiveType(typeof(T)));
        }
    }
}
