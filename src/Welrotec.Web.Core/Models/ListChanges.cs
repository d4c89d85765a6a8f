using System.Collections.Generic;
using System.Linq;

namespace Welrotec.Web.Core.Models
{
    /// <summary>
    /// The keys that an edit added to a related list and removed from it.
    /// </summary>
    /// <typeparam name="T">The type of the keys.</typeparam>
    public class ListChanges<T>
    {
        public ListChanges()
        {
            Added = new List<T>();
            Removed = new List<T>();
        }

        public List<T> Added { get; set; }

        public List<T> Removed { get; set; }

        public bool HasChanges()
        {
            return Added.Any() || Removed.Any();
        }
    }

    /// <summary>
    /// The rows that an edit added to a related list, updated in it and removed from it.
    /// </summary>
    /// <typeparam name="TKey">The type of the rows' keys.</typeparam>
    /// <typeparam name="TModel">The type of the rows.</typeparam>
    public class ListChanges<TKey, TModel>
    {
    }
}
