using System.Collections.Generic;
using System.Linq;

namespace Welrotec.Web.Core
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// The sequence, or an empty one where it is null.
        /// </summary>
        public static IEnumerable<T> EmptyIfNull<T>(this IEnumerable<T> source)
        {
            return source ?? Enumerable.Empty<T>();
        }

        /// <summary>
        /// Adds the items, where there are any.
        /// </summary>
        public static void AddRangeIfNotNull<T>(this List<T> list, IEnumerable<T> items)
        {
            if (items != null)
            {
                list.AddRange(items);
            }
        }

        /// <summary>
        /// The rows of the query, run when they are read, as an enumerable of their type.
        /// </summary>
        public static IEnumerable<T> AsTypedEnumerable<T>(this IQueryable<T> source)
        {
            return source.AsEnumerable();
        }

        /// <summary>
        /// Adds an entry of a value range: its key with its display name.
        /// </summary>
        public static void Add(this IList<KeyValuePair<object, string>> list, object key, string name)
        {
            list.Add(new KeyValuePair<object, string>(key, name));
        }
    }
}
