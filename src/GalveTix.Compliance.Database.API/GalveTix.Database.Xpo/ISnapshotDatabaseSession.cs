namespace GalveTix.Database.Xpo
{
    /// <summary>
    /// A session to the database that holds query snapshots (the snapshot tables of reports and grids).
    /// </summary>
    public interface ISnapshotDatabaseSession
    {
        /// <summary>
        /// The session to the snapshot database.
        /// </summary>
        XpoSession Session { get; }
    }
}
