/*
 * Fetches cloud service instances by their numeric ID.
 */
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The instances that cloud service providers run.
    /// </summary>
    public class CloudServiceInstanceTable : TableBase<CloudServiceInstance>
    {
        public CloudServiceInstanceTable(XpoSession session)
            : base(session)
        {
        }

        /// <summary>
        /// The int key is widened to long for the comparison, so an ID outside the int range
        /// matches nothing and the method returns null.
        /// </summary>
        public CloudServiceInstance GetByID(long cloudServiceInstanceID)
        {
            return Session.Query<CloudServiceInstance>().FirstOrDefault(i => i.CloudServiceInstanceID == cloudServiceInstanceID);
        }
    }
}
