using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The rows of AccessEvidence.
    /// </summary>
    public class AccessEvidenceTable : TableBase<AccessEvidence>
    {
        public AccessEvidenceTable(XpoSession session)
            : base(session)
        {
        }

        /// <summary>
        /// Deletes the evidence with its links to applications and the computers on which it was found.
        /// </summary>
        public void RemoveByID(int id)
        {
            Delete(Session.Query<SoftwareTitleAccessEvidence>().Where(r => r.AccessEvidenceID == id));
            Delete(Session.Query<InstalledAccessEvidence>().Where(r => r.AccessEvidenceID == id));
            Remove(Session.Query<AccessEvidence>().Where(r => r.AccessEvidenceID == id));
        }

        private void Delete<TRow>(IQueryable<TRow> rows)
        {
            foreach (TRow row in rows.ToList())
            {
                Session.Delete(row);
            }
        }
    }
}
