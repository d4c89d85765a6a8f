using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The cloud service providers.
    /// </summary>
    public class CloudServiceProviderTable : TableBase<CloudServiceProvider, CloudServiceProviderCollection>
    {
        public CloudServiceProviderTable(XpoSession session)
            : base(session)
        {
        }

        /// <summary>
        /// The providers by name, each read into a new row, as the database returns them.
        /// </summary>
        public CloudServiceProviderCollection GetAllOrderedByName()
        {
            return Collect(Session.Query<CloudServiceProvider>().OrderBy(p => p.Name)
                .Select(p => new CloudServiceProvider { CloudServiceProviderID = p.CloudServiceProviderID, Name = p.Name }));
        }
    }
}
