/*
 * A list of LicensePODetailTransactionInfo rows that callers can start empty or fill from any
 * sequence of rows.
 */
using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of LicensePODetailTransactionInfo.
    /// </summary>
    public class LicensePODetailTransactionInfoCollection : List<LicensePODetailTransactionInfo>
    {
        public LicensePODetailTransactionInfoCollection()
        {
        }

        /// <summary>
        /// Copies the rows into the list in their order; a null sequence makes the List base
        /// constructor throw ArgumentNullException.
        /// </summary>
        public LicensePODetailTransactionInfoCollection(IEnumerable<LicensePODetailTransactionInfo> rows)
            : base(rows)
        {
        }
    }
}
