using System.Collections.Generic;
using System.Linq;
using GalveTix.Database.API;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The rows of SoftwareTitleFileEvidence, whose key is the pair of application and evidence.
    /// </summary>
    public class SoftwareTitleFileEvidenceTable : TableBase<SoftwareTitleFileEvidence, SoftwareTitleFileEvidenceCollection>
    {
        public SoftwareTitleFileEvidenceTable(XpoSession session)
            : base(session)
        {
        }

        /// <summary>
        /// Stores the links by their pair of application and evidence: an added link is inserted, an updated one
        /// takes the place of the stored link of its pair, a deleted one deletes it.
        /// </summary>
        public new void SaveAll(IEnumerable<SoftwareTitleFileEvidence> links)
        {
            foreach (SoftwareTitleFileEvidence link in links)
            {
                SoftwareTitleFileEvidence stored = Session.Query<SoftwareTitleFileEvidence>()
                    .FirstOrDefault(l => l.SoftwareTitleID == link.SoftwareTitleID && l.FileEvidenceID == link.FileEvidenceID);
                if (stored != null && !ReferenceEquals(stored, link))
                {
                    if (link.ModifyState == DatabaseObject.ModifyStates.Deleted || link.ModifyState == DatabaseObject.ModifyStates.Updated)
                    {
                        Session.Delete(stored);
                    }
                    else
                    {
                        continue;
                    }
                }
                if (link.ModifyState == DatabaseObject.ModifyStates.Deleted)
                {
                    if (ReferenceEquals(stored, link))
                    {
                        Session.Delete(link);
                    }
                    continue;
                }
                Session.Save(link);
            }
        }
    }
}
