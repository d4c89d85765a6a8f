using GalveTix.Database.Xpo;

namespace GalveTix.Database.API
{
    /// <summary>
    /// A database layer, as a session of its store.
    /// </summary>
    public interface IDatabaseLayer
    {
        XpoSession Session { get; }
    }
}
