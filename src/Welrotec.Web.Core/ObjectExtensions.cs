using System.Collections.Generic;
using System.Linq;

namespace Welrotec.Web.Core
{
    /// <summary>
    /// Reflection over plain objects.
    /// </summary>
    public static class ObjectExtensions
    {
        /// <summary>
        /// The values of the object's public properties, by name; of a dictionary, its entries.
        /// </summary>
        public static IDictionary<string, object> GetObjectValues(this object value)
        {
            if (value == null)
            {
                return new Dictionary<string, object>();
            }
            var dictionary = value as IDictionary<string, object>;
            if (dictionary != null)
            {
                return new Dictionary<string, object>(dictionary);
            }
            return value.GetType().GetProperties()
                .Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
                .ToDictionary(p => p.Name, p => p.GetValue(value));
        }
    }
}
