/*
 * Gives access to the stored licence definitions of SKUs, and fetches one by its key through the
 * session that the constructor passes to the base table.
 */
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The licence definitions of SKUs.
    /// </summary>
    public class SoftwareLicenseDefinitionTable : TableBase<SoftwareLicenseDefinition, SoftwareLicenseDefinitionCollection>
    {
        public SoftwareLicenseDefinitionTable(XpoSession session)
            : base(session)
        {
        }

        public SoftwareLicenseDefinition GetByID(int id)
        {
            return Session.GetObjectByKey<SoftwareLicenseDefinition>(id);
        }
    }
}
