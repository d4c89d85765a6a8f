using System;
using System.Linq;
using System.Reflection;

namespace GalveTix.Compliance.Logic.Core.Impl
{
    /// <summary>
    /// Working copies of stored rows, which an edit changes before a save takes them.
    /// </summary>
    internal static class RowCopy
    {
        /// <summary>
        /// A copy of the row's readable and writable properties, of those that the filter takes where one is given.
        /// </summary>
        public static T Of<T>(T row, Func<PropertyInfo, bool> include = null) where T : new()
        {
            var copy = new T();
            Into(row, copy, include);
            return copy;
        }

        /// <summary>
        /// Copies the row's readable and writable properties onto the target, those that the filter takes where one is given.
        /// The typed-dataset views of a nullable column (X and IsXNull beside XNullable) follow that column and are not
        /// copied, so that a null stays null.
        /// </summary>
        public static void Into<T>(T row, T target, Func<PropertyInfo, bool> include = null)
        {
            foreach (PropertyInfo property in typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && !IsViewOfNullableColumn(typeof(T), p.Name) && (include == null || include(p))))
            {
                property.SetValue(target, property.GetValue(row));
            }
        }

        private static bool IsViewOfNullableColumn(Type type, string name)
        {
            bool isNull = name.Length > 6 && name.StartsWith("Is", StringComparison.Ordinal) && name.EndsWith("Null", StringComparison.Ordinal);
            return type.GetProperty((isNull ? name.Substring(2, name.Length - 6) : name) + "Nullable") != null;
        }
    }
}
