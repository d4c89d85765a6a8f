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
        /// Deletes the evidence; its links to applications and the computers on which it was found go with it.
        /// </summary>
        public void RemoveByID(int id)
        {
            Remove(Session.Query<InstallerEvidence>().Where(r => r.InstallerEvidenceID == id));
        }
    }
}
