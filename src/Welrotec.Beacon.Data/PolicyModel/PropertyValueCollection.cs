/*
 * Stores property values as invariant-culture text and reads them back by the property's unique
 * name. Where a property has no value, or its value is empty, its default is used.
 */
using System;
using System.Globalization;
using System.Linq;
using GalveTix.Implementation.Configuring.ConfApi;

namespace Welrotec.Beacon.Data.PolicyModel
{
    /// <summary>
    /// The values of the policy's properties, read as the properties' types, their defaults where unset.
    /// </summary>
    public class PropertyValueCollection : GalveTix.Implementation.Configuring.ConfApi.PropertyValueCollection
    {
        public void Add<T>(string name, T value)
        {
            // Uses the invariant culture, so 1.5 is stored as "1.5" on any machine; a null value
            // is stored as null.
            Add(new PropertyValue { Name = name, Value = value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture) });
        }

        public int GetInt(PropertyWrapperInt property)
        {
            string value = Get(property);
            // Text that is not an integer makes int.Parse throw rather than fall back to the
            // default.
            return string.IsNullOrEmpty(value) ? property.Value : int.Parse(value, CultureInfo.InvariantCulture);
        }

        public bool GetBool(PropertyWrapperBool property)
        {
            string value = Get(property);
            // bool.Parse ignores case, so "TRUE" reads as true; other text throws.
            return string.IsNullOrEmpty(value) ? property.Value : bool.Parse(value);
        }

        private string Get(PropertyWrapper property)
        {
            // Where a name appears more than once, the first value wins.
            return this.Where(p => p.Name == property.UniqueName).Select(p => p.Value).FirstOrDefault();
        }
    }
}
