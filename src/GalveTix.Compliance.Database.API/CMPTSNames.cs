namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The names (IDs) of the tenant's settings that the currencies read.
    /// </summary>
    public enum CMPTSNames
    {
        /// <summary>
        /// How many snapshots of exchange rates the rates list shows.
        /// </summary>
        LimitRecordNumberOfDisplayingExchangeRateSet = 406
    }
}
