using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The rows of FileEvidence.
    /// </summary>
    public class FileEvidenceTable : TableBase<FileEvidence>
    {
        public FileEvidenceTable(XpoSession session)
            : base(session)
        {
        }

        /// <summary>
        /// Deletes the evidence with its links to applications and the computers on which it was found.
        /// </summary>
        public void RemoveByID(int id)
        {
            Delete(Session.Query<SoftwareTitleFileEvidence>().Where(r => r.FileEvidenceID == id));
            Delete(Session.Query<InstalledFileEvidence>().Where(r => r.FileEvidenceID == id));
            Remove(Session.Query<FileEvidence>().Where(r => r.FileEvidenceID == id));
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
