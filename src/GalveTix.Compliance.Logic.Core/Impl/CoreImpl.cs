using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.API;

namespace GalveTix.Compliance.Logic.Core.Impl
{
    /// <summary>
    /// The core compliance logic over a tenant's database layer.
    /// </summary>
    public class CoreImpl : IComplianceCore
    {
        public CoreImpl(IComplianceDatabaseLayer databaseLayer)
        {
            DatabaseLayer = databaseLayer;
        }

        protected IComplianceDatabaseLayer DatabaseLayer { get; private set; }
    }
}
