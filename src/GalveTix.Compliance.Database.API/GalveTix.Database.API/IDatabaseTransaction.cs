namespace GalveTix.Database.API
{
    /// <summary>
    /// A database layer whose work can be done in a transaction.
    /// </summary>
    public interface IDatabaseTransaction
    {
        /// <summary>
        /// Begins a transaction, rolled back when the returned scope is disposed before it is committed.
        /// </summary>
        DatabaseTransactionScope DoTransaction();
    }
}
