using GalveTix.Compliance.Database.API;

namespace Welrotec.Web.Core.Persistence
{
    /// <summary>
    /// Owns a compliance database layer created without the authentication state of the request.
    /// </summary>
    public class UncheckedComplianceDatabaseSession : IUncheckedComplianceDatabaseSession
    {
        public UncheckedComplianceDatabaseSession(IComplianceDatabaseLayer layer)
        {
            Layer = layer;
        }

        public IComplianceDatabaseLayer Layer { get; private set; }

        public GalveTix.Database.Xpo.XpoSession Session
        {
            get { return Layer.Session; }
        }

        public void Dispose()
        {
            Layer.Dispose();
        }
    }
}
