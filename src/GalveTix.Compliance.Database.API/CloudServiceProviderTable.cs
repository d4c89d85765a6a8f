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

        public CloudServiceProvider GetByID(int cloudServiceProviderID)
        {
            return Session.Query<CloudServiceProvider>().FirstOrDefault(p => p.CloudServiceProviderID == cloudServiceProviderID);
        }

        /// <summary>
        /// The provider with the name, compared as the database's collation compares it (without case); null where none.
        /// </summary>
        public CloudServiceProvider GetByName(string name)
        {
            return Session.Query<CloudServiceProvider>().FirstOrDefault(p => string.Equals(p.Name, name, System.StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Stores the provider and answers its ID.
        /// </summary>
        public new int Save(CloudServiceProvider provider)
        {
            base.Save(provider);
            return provider.CloudServiceProviderID;
        }

        public void RemoveByID(int cloudServiceProviderID)
        {
            Remove(Session.Query<CloudServiceProvider>().Where(p => p.CloudServiceProviderID == cloudServiceProviderID));
        }
    }
}
