/*
 * A plain list of application property values, built empty or copied from an existing sequence.
 */
using System.Collections.Generic;
using System.Linq;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of SoftwareTitlePropertyValue rows.
    /// </summary>
    public class SoftwareTitlePropertyValueCollection : List<SoftwareTitlePropertyValue>
    {
        public SoftwareTitlePropertyValueCollection()
        {
        }

        /// <summary>
        /// Copies the rows in their given order; a null sequence throws.
        /// </summary>
        public SoftwareTitlePropertyValueCollection(IEnumerable<SoftwareTitlePropertyValue> items)
            : base(items)
        {
        }
    }
}
