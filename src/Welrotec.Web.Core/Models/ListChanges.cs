using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Welrotec.Web.Core.Models
{
    /// <summary>
    /// The keys that an edit added to a related list and removed from it: a list of changes whose rows are the keys.
    /// </summary>
    /// <typeparam name="T">The type of the keys.</typeparam>
    public class ListChanges<T> : ListChanges<T, T>
    {
    }

    /// <summary>
    /// The rows that an edit added to a related list, updated in it and removed from it.
    /// </summary>
    /// <typeparam name="TKey">The type of the rows' keys.</typeparam>
    /// <typeparam name="TModel">The type of the rows.</typeparam>
    public class ListChanges<TKey, TModel>
    {
        public ListChanges()
        {
            Added = new List<TModel>();
            Updated = new List<TModel>();
            Removed = new List<TModel>();
        }

        public List<TModel> Added { get; set; }

        public List<TModel> Updated { get; set; }

        public List<TModel> Removed { get; set; }

        public bool HasChanges()
        {
            return Added.Any() || Updated.Any() || Removed.Any();
        }

        /// <summary>
        /// The rows added, updated and removed.
        /// </summary>
        public List<TModel> GetAll()
        {
            return Added.Concat(Updated).Concat(Removed).ToList();
        }

        /// <summary>
        /// The changes as an XML document, for a table function that shows the rows with them: the
        /// public properties of each row as attributes of an <c>added</c>, <c>updated</c> or <c>removed</c> element
        /// (a key row as the element's text).
        /// </summary>
        public string ToXml()
        {
            var changes = new XElement("changes",
                Added.Select(r => ToXml("added", r)),
                Updated.Select(r => ToXml("updated", r)),
                Removed.Select(r => ToXml("removed", r)));
            return changes.ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// The changes as an XML document, as <see cref="ToXml()"/> gives them.
        /// </summary>
        public override string ToString()
        {
            return ToXml();
        }

        private static XElement ToXml(string change, TModel row)
        {
            if (Conversion.IsPrimitiveType(typeof(TModel)))
            {
                return new XElement(change, Convert.ToString(row, CultureInfo.InvariantCulture));
            }
            return new XElement(change, typeof(TModel).GetProperties()
                .Select(p => new { p.Name, Value = p.GetValue(row) })
                .Where(p => p.Value != null && (p.Value is string || p.Value.GetType().IsValueType))
                .Select(p => new XAttribute(p.Name, Convert.ToString(p.Value, CultureInfo.InvariantCulture))));
        }
    }
}
