/*
 * Gives table access to the editions of products through its base, with no queries of its own.
 */
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The rows of SoftwareTitleEdition.
    /// </summary>
    public class SoftwareTitleEditionTable : TableBase<SoftwareTitleEdition, SoftwareTitleEditionCollection>
    {
        public SoftwareTitleEditionTable(XpoSession session)
            : base(session)
        {
        }
    }
}
