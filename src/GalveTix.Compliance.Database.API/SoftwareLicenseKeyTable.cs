/*
 * Deletes licence keys, either all of one licence's keys or a single key, by handing the matching
 * query to the base table's Remove.
 */
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The keys of licences.
    /// </summary>
    public class SoftwareLicenseKeyTable : TableBase<SoftwareLicenseKey, SoftwareLicenseKeyCollection>
    {
        public SoftwareLicenseKeyTable(XpoSession session)
            : base(session)
        {
        }

        public void RemoveAllBySoftwareLicenseID(int softwareLicenseID)
        {
            Remove(Session.Query<SoftwareLicenseKey>().Where(r => r.SoftwareLicenseID == softwareLicenseID));
        }

        /// <summary>
        /// Filters on the key column, so at most one row matches.
        /// </summary>
        public void RemoveByID(int id)
        {
            Remove(Session.Query<SoftwareLicenseKey>().Where(r => r.SoftwareLicenseKeyID == id));
        }
    }
}
