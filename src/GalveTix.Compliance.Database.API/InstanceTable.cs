/*
 * Looks up single Oracle instances by key through the table's XPO session.
 */
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The Oracle instances.
    /// </summary>
    public class InstanceTable : TableBase<Instance, InstanceCollection>
    {
        public InstanceTable(XpoSession session)
            : base(session)
        {
        }

        /// <summary>
        /// Returns the first instance with this InstanceID, or null if none has it; InstanceID is
        /// the key, so at most one matches.
        /// </summary>
        public Instance GetByID(int instanceID)
        {
            return Session.Query<Instance>().FirstOrDefault(i => i.InstanceID == instanceID);
        }
    }
}
