using System;
using System.Collections.Generic;

namespace Welrotec.Web.Core.Models
{
    /// <summary>
    /// Finds the value range of a static type: the values of an enum with their display names.
    /// </summary>
    public interface IStaticValueRangeLookupStrategy
    {
        /// <summary>
        /// The values of the type, with their display names.
        /// </summary>
        /// <param name="staticType">The enum.</param>
        /// <param name="include">Which values to keep; all where null.</param>
        /// <param name="order">How to order the values; by value where null.</param>
        IList<KeyValuePair<object, string>> Lookup(Type staticType, Func<object, bool> include = null, IComparer<string> order = null);
    }
}
