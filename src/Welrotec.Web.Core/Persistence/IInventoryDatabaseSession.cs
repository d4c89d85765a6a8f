using GalveTix.Database.Xpo;

namespace Welrotec.Web.Core.Persistence
{
    /// <summary>
    /// A session on the inventory manager's database, beside the compliance database.
    /// </summary>
    public interface IInventoryDatabaseSession
    {
        XpoSession Session { get; }
    }
}
