using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A set of snapshots of currency rates.
    /// </summary>
    public class CurrencyRateSnapshotCollection : List<CurrencyRateSnapshot>
    {
    }
}
