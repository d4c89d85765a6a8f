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
        /// Deletes the evidence; its links to applications and the computers on which it was found go with it.
        /// </summary>
        public void RemoveByID(int id)
        {
            Remove(Session.Query<AccessEvidence>().Where(r => r.AccessEvidenceID == id));
        }
    }
}
