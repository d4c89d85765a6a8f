using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The currency rates of the snapshots.
    /// </summary>
    public class CurrencyRateTable : TableBase<CurrencyRate, CurrencyRateCollection>
    {
        public CurrencyRateTable(XpoSession session)
            : base(session)
        {
        }

        /// <summary>
        /// The rate of the currency in the snapshot, or null.
        /// </summary>
        public CurrencyRate GetBySnapshotIDCurrencyID(int snapshotID, int currencyID)
        {
            return Session.Query<CurrencyRate>().FirstOrDefault(r => r.SnapshotID == snapshotID && r.CurrencyID == currencyID);
        }
    }
}
