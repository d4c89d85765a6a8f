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
        /// The values of the object's public properties, by name; a dictionary of values by name is its own.
        /// </summary>
        public static IDictionary<string, object> GetObjectValues(this object value)
        {
            var values = value as IDictionary<string, object>;
            if (values != null)
            {
                return values;
            }
            return value.GetType().GetProperties()
                .Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
                .ToDictionary(p => p.Name, p => p.GetValue(value));
        }
    }
}
