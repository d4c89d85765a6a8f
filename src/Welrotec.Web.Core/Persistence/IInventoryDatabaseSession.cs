using GalveTix.Database.Xpo;

namespace Welrotec.Web.Core.Persistence
{
    /// <summary>
    /// A session on the inventory manager's database, where the inventory evidence of computers is kept.
    /// </summary>
    public interface IInventoryDatabaseSession
    {
        XpoSession Session { get; }
    }
}
