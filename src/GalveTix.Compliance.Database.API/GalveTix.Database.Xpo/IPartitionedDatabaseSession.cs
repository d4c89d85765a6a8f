namespace GalveTix.Database.Xpo
{
    /// <summary>
    /// A session to a source database (the live compliance database or the data warehouse), made for a
    /// connection string.
    /// </summary>
    public interface IPartitionedDatabaseSession
    {
        /// <summary>
        /// The session to the source database.
        /// </summary>
        XpoSession Session { get; }
    }
}
