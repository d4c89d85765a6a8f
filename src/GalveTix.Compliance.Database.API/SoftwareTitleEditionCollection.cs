/*
 * A plain list of edition rows, built empty or filled from a sequence.
 */
using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of SoftwareTitleEdition.
    /// </summary>
    public class SoftwareTitleEditionCollection : List<SoftwareTitleEdition>
    {
        public SoftwareTitleEditionCollection()
        {
        }

        /// <summary>
        /// Copies the rows in their given order; a null sequence throws.
        /// </summary>
        public SoftwareTitleEditionCollection(IEnumerable<SoftwareTitleEdition> rows)
            : base(rows)
        {
        }
    }
}
