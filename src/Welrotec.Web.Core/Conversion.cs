using System;
using System.Xml.Linq;
using System.Linq;
using System.Globalization;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Web.Mvc;
using Newtonsoft.Json;
using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Core
{
    /// <summary>
    /// Conversions between values, types and their text forms.
    /// </summary>
    public static class Conversion
    {
        private const double c_BytesPerGigabyte = 1024d * 1024d * 1024d;

        /// <summary>
        /// A number of bytes as a person reads it, such as "1.5 MB".
        /// </summary>
        public static string ConvertFileSizeIntoRedableFormat(long bytes)
        {
            string[] units = { "bytes", "KB", "MB", "GB", "TB" };
            double size = bytes;
            int unit = 0;
            while (size >= 1024d && unit < units.Length - 1)
            {
                size /= 1024d;
                unit++;
            }
            return unit == 0 ? String.Format("{0} {1}", bytes, units[0]) : String.Format("{0:0.##} {1}", size, units[unit]);
        }

        /// <summary>
        /// A number of bytes in gigabytes; null stays null.
        /// </summary>
        public static double? BytesToGigabytes(long? bytes)
        {
            return bytes.HasValue ? bytes.Value / c_BytesPerGigabyte : (double?)null;
        }

        /// <summary>
        /// A number of gigabytes in bytes.
        /// </summary>
        public static long GigabytesToBytes(double gigabytes)
        {
            return (long)Math.Round(gigabytes * c_BytesPerGigabyte);
        }

        /// <summary>
        /// A number of gigabytes in bytes; null stays null.
        /// </summary>
        public static long? GigabytesToBytes(double? gigabytes)
        {
            return gigabytes.HasValue ? GigabytesToBytes(gigabytes.Value) : (long?)null;
        }

        /// <summary>
        /// A query over the items that the function gives, which calls the function only when the query is run.
        /// </summary>
        public static IQueryable<T> Defer<T>(Func<IEnumerable<T>> items)
        {
            Ensure.ArgumentNotNull("items", items);
            return Deferred(items).AsQueryable();
        }

        private static IEnumerable<T> Deferred<T>(Func<IEnumerable<T>> items)
        {
            foreach (T item in items())
            {
                yield return item;
            }
        }

        /// <summary>
        /// The key of the parent of a node of a tree whose key is its parent's key followed by its own part and
        /// the separator, such as "1.4." for "1.4.2."; null for a root.
        /// </summary>
        public static string GetParentKey(string key, char separator)
        {
            if (String.IsNullOrEmpty(key))
            {
                return null;
            }
            int end = key.TrimEnd(separator).LastIndexOf(separator);
            return end < 0 ? null : key.Substring(0, end + 1);
        }

        /// <summary>
        /// The values as an XML document for a table function: an <c>id</c> element for each value.
        /// </summary>
        public static string ToXml<T>(this IEnumerable<T> values)
        {
            return new XElement("ids", values.Select(v => new XElement("id", Convert.ToString(v, CultureInfo.InvariantCulture)))).ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// The object that a JSON text describes.
        /// </summary>
        /// <param name="json">The JSON text.</param>
        /// <param name="ignoreErrors">Whether a text that can't be read gives the default value rather than an exception.</param>
        public static T FromJSON<T>(this string json, bool ignoreErrors)
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(json);
            }
            catch (JsonException)
            {
                if (!ignoreErrors)
                {
                    throw;
                }
                return default(T);
            }
        }

        /// <summary>
        /// The value as JSON text.
        /// </summary>
        /// <param name="ignoreErrors">Whether a value that can't be written gives null rather than an exception.</param>
        public static string ToJSON(this object value, bool ignoreErrors)
        {
            try
            {
                return JsonConvert.SerializeObject(value);
            }
            catch (JsonException)
            {
                if (!ignoreErrors)
                {
                    throw;
                }
                return null;
            }
        }

        /// <summary>
        /// The value of the XML attribute converted to the type (an enum by its name), or the default value where there is no attribute.
        /// </summary>
        public static T GetValueOrDefault<T>(XAttribute attribute, T defaultValue)
        {
            return attribute == null ? defaultValue : (T)ConvertTo(attribute.Value, typeof(T));
        }

        /// <summary>
        /// The value that the dictionary holds for the key, or the default value where the key is null or not in it.
        /// </summary>
        public static TValue GetValueOrDefault<TKey, TValue>(IDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue)
        {
            TValue value;
            return key != null && dictionary.TryGetValue(key, out value) ? value : defaultValue;
        }

        /// <summary>
        /// The value converted to the type; null, or an empty text, gives the type's default value.
        /// </summary>
        public static object ConvertTo(this object value, Type type)
        {
            Type targetType = GetPrimitiveType(type);
            if (value == null || (value is string && ((string)value).Length == 0 && targetType != typeof(string)))
            {
                return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            }
            if (targetType.IsInstanceOfType(value))
            {
                return value;
            }
            if (targetType == typeof(string))
            {
                return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
            }
            return TypeDescriptor.GetConverter(targetType).ConvertFrom(null, System.Globalization.CultureInfo.InvariantCulture, Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// The value converted to the type, as <see cref="ConvertTo(object, Type)"/> does.
        /// </summary>
        public static T ConvertTo<T>(this object value)
        {
            return (T)ConvertTo(value, typeof(T));
        }

        /// <summary>
        /// The type, or the underlying type of a nullable type.
        /// </summary>
        public static Type GetPrimitiveType(Type type)
        {
            return type == null ? null : Nullable.GetUnderlyingType(type) ?? type;
        }

        /// <summary>
        /// Whether the type holds a single value: a primitive, a text, a date, a decimal, a GUID, an enum, or one of these made nullable.
        /// </summary>
        public static bool IsPrimitiveType(this Type type)
        {
            Type primitiveType = GetPrimitiveType(type);
            return primitiveType.IsPrimitive || primitiveType.IsEnum || primitiveType == typeof(string) || primitiveType == typeof(decimal)
                || primitiveType == typeof(DateTime) || primitiveType == typeof(DateTimeOffset) || primitiveType == typeof(TimeSpan) || primitiveType == typeof(Guid);
        }

        /// <summary>
        /// Whether the type is a collection of values (other than a text).
        /// </summary>
        public static bool IsCollection(this Type type)
        {
            return type != typeof(string) && typeof(System.Collections.IEnumerable).IsAssignableFrom(type);
        }

        /// <summary>
        /// A new list of the element type (a <see cref="List{T}"/>), holding the items given, or none.
        /// </summary>
        public static System.Collections.IList CreateGenericList(Type elementType, System.Collections.IEnumerable items)
        {
            var list = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(elementType));
            if (items != null)
            {
                foreach (object item in items)
                {
                    list.Add(item);
                }
            }
            return list;
        }

        /// <summary>
        /// The property path that a lambda expression reads, such as "Contract.Name" for <c>m => m.Contract.Name</c>.
        /// </summary>
        public static string GetExpressionText(LambdaExpression expression)
        {
            return ExpressionHelper.GetExpressionText(expression);
        }

        /// <summary>
        /// The URL with the query parameter set to the value: its former values are removed, and where the value is
        /// null the parameter is left out.
        /// </summary>
        public static string UrlAppendParameter(this string url, string name, string value)
        {
            string[] parts = url.Split(new[] { '?' }, 2);
            List<string> query = (parts.Length > 1 ? parts[1].Split('&') : new string[0])
                .Where(pair => pair.Length > 0 && Uri.UnescapeDataString(pair.Split('=')[0]) != name).ToList();
            if (value != null)
            {
                query.Add(Uri.EscapeDataString(name) + "=" + Uri.EscapeDataString(value));
            }
            return query.Count == 0 ? parts[0] : parts[0] + "?" + String.Join("&", query);
        }

        /// <summary>
        /// The description of a view model class: the property that names its objects is the one its
        /// <see cref="System.ComponentModel.DataAnnotations.DisplayColumnAttribute"/> gives, else its first text
        /// property whose name ends in "Name", else its first text property.
        /// </summary>
        public static IViewModel GetViewModel(Type modelType)
        {
            var displayColumn = (System.ComponentModel.DataAnnotations.DisplayColumnAttribute)Attribute.GetCustomAttribute(modelType, typeof(System.ComponentModel.DataAnnotations.DisplayColumnAttribute));
            var texts = modelType.GetProperties().Where(p => p.PropertyType == typeof(string) && p.GetIndexParameters().Length == 0).ToList();
            string displayProperty = displayColumn != null ? displayColumn.DisplayColumn
                : texts.Where(p => p.Name.EndsWith("Name", StringComparison.Ordinal)).Concat(texts).Select(p => p.Name).FirstOrDefault();
            return new ViewModelDescription(displayProperty);
        }
    }
}
