/*
 * Holds SoftwareTitleVersion rows in a List, either empty or filled from a sequence in that
 * sequence's order.
 */
using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of SoftwareTitleVersion.
    /// </summary>
    public class SoftwareTitleVersionCollection : List<SoftwareTitleVersion>
    {
        public SoftwareTitleVersionCollection()
        {
        }

        /// <summary>
        /// A null sequence throws here, as List's own constructor does.
        /// </summary>
        public SoftwareTitleVersionCollection(IEnumerable<SoftwareTitleVersion> rows)
            : base(rows)
        {
        }
    }
}
