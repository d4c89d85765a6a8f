using System;
using System.Collections.Generic;

namespace Welrotec.Web.Core
{
    /// <summary>
    /// Helpers for edits that change many related rows at once.
    /// </summary>
    public static class MultiEditHelper
    {
        /// <summary>
        /// The IDs as the comma-separated list that the stored procedures take.
        /// </summary>
        public static string FormatListOfIDs(IEnumerable<int> ids)
        {
            return String.Join(",", ids);
        }
    }
}
