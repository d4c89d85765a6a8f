using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace GalveTix.Database
{
    /// <summary>
    /// The predefined rows of a table, as its persistent class names them in its public constants.
    /// </summary>
    public static class DatabaseObjectStaticValue
    {
        /// <summary>
        /// The predefined keys of the class, each with its name.
        /// </summary>
        /// <param name="includeInherited">Whether the constants that the class inherits count too.</param>
        public static IDictionary<TKey, string> GetPredefinedKeyNameMap<T, TKey>(bool includeInherited)
        {
            BindingFlags flags = BindingFlags.Public | BindingFlags.Static | (includeInherited ? BindingFlags.FlattenHierarchy : BindingFlags.DeclaredOnly);
            return typeof(T).GetFields(flags)
                .Where(f => f.FieldType == typeof(TKey) && (f.IsLiteral || f.IsInitOnly))
                .ToDictionary(f => (TKey)f.GetValue(null), f => f.Name);
        }
    }
}
