using System;
using System.Collections.Generic;
using System.Linq;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// IDs with their names.
    /// </summary>
    public class NameIDInfoI18NCollection : List<NameIDInfoI18N>
    {
        public NameIDInfoI18NCollection()
        {
        }

        /// <summary>
        /// The IDs and names of the rows.
        /// </summary>
        public NameIDInfoI18NCollection(IEnumerable<INameIDInfoI18N> rows)
            : base(rows.Select(r => new NameIDInfoI18N(r.ID, r.ResourceName, r.DefaultValue)))
        {
        }

        /// <summary>
        /// Sorts the items by their display names, in the current culture's order.
        /// </summary>
        public void SortByDisplayName()
        {
            Sort((x, y) => string.Compare(x.DisplayName, y.DisplayName, StringComparison.CurrentCulture));
        }
    }
}
