using System;
using GalveTix.Database.Xpo;

namespace Welrotec.Web.Core.Persistence
{
    /// <summary>
    /// A session on the inventory manager's database, which the request holds while it lasts.
    /// </summary>
    public class InventoryDatabaseSession : IInventoryDatabaseSession, IDisposable
    {
        public InventoryDatabaseSession(XpoSession session)
        {
            Ensure.ArgumentNotNull("session", session);
            Session = session;
        }

        public XpoSession Session { get; private set; }

        public void Dispose()
        {
            Session.Dispose();
        }
    }
}
