using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The cloud service providers on which licences may be used.
    /// </summary>
    public class SoftwareLicenseCloudServiceProviderTable : TableBase<SoftwareLicenseCloudServiceProvider, SoftwareLicenseCloudServiceProviderCollection>
    {
        public SoftwareLicenseCloudServiceProviderTable(XpoSession session)
            : base(session)
        {
        }

        public void RemoveAllBySoftwareLicenseID(int softwareLicenseID)
        {
            Remove(Session.Query<SoftwareLicenseCloudServiceProvider>().Where(r => r.SoftwareLicenseID == softwareLicenseID));
        }

        /// <summary>
        /// Makes the rows the licence's only cloud service providers.
        /// </summary>
        public void ReplaceSubsetBySoftwareLicenseID(int softwareLicenseID, SoftwareLicenseCloudServiceProviderCollection rows)
        {
            RemoveAllBySoftwareLicenseID(softwareLicenseID);
            SaveAll(rows);
        }
    }
}
