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
        /// Deletes the evidence; its links to applications and the computers on which it was found go with it.
        /// </summary>
        public void RemoveByID(int id)
        {
            Remove(Session.Query<FileEvidence>().Where(r => r.FileEvidenceID == id));
        }
    }
}
