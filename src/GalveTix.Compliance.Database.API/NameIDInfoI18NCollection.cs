using System;
using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// IDs with their names.
    /// </summary>
    public class NameIDInfoI18NCollection : List<NameIDInfoI18N>
    {
        /// <summary>
        /// Sorts the items by their display names, in the current culture's order.
        /// </summary>
        public void SortByDisplayName()
        {
            Sort((x, y) => string.Compare(x.DisplayName, y.DisplayName, StringComparison.CurrentCulture));
        }
    }
}
