using System.Collections.Generic;
using System.Web.Mvc;

namespace Welrotec.Web.Core.Models
{
    /// <summary>
    /// Finds the value range of a property: the entries of its drop-down or auto-completion list.
    /// </summary>
    public interface ICustomValueRangeLookupStrategy
    {
        /// <summary>
        /// Whether <see cref="Lookup()"/> may be called, without a property's metadata.
        /// </summary>
        bool SupportsContextFreeLookup { get; }

        /// <summary>
        /// The value range, as key and display name pairs.
        /// </summary>
        IList<KeyValuePair<object, string>> Lookup();

        /// <summary>
        /// The value range of the property that the metadata describes, as key and display name pairs.
        /// </summary>
        IList<KeyValuePair<object, string>> Lookup(ModelMetadata metadata);
    }
}
