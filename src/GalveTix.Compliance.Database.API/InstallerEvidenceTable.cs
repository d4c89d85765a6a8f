using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The rows of InstallerEvidence.
    /// </summary>
    public class InstallerEvidenceTable : TableBase<InstallerEvidence>
    {
        public InstallerEvidenceTable(XpoSession session)
            : base(session)
        {
        }

        /// <summary>
        /// Deletes the evidence with its links to applications and the computers on which it was found.
        /// </summary>
        public void RemoveByID(int id)
        {
            Delete(Session.Query<SoftwareTitleInstallerEvidence>().Where(r => r.InstallerEvidenceID == id));
            Delete(Session.Query<InstalledInstallerEvidence>().Where(r => r.InstallerEvidenceID == id));
            Remove(Session.Query<InstallerEvidence>().Where(r => r.InstallerEvidenceID == id));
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
