using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The snapshots of currency rates.
    /// </summary>
    public class CurrencyRateSnapshotTable : TableBase<CurrencyRateSnapshot, CurrencyRateSnapshotCollection>
    {
        public CurrencyRateSnapshotTable(XpoSession session)
            : base(session)
        {
        }

        /// <summary>
        /// The snapshot, or null.
        /// </summary>
        public CurrencyRateSnapshot GetByID(int snapshotID)
        {
            return Session.GetObjectByKey<CurrencyRateSnapshot>(snapshotID);
        }

        /// <summary>
        /// Stores the snapshot and answers its ID.
        /// </summary>
        public new int Save(CurrencyRateSnapshot snapshot)
        {
            base.Save(snapshot);
            return snapshot.CurrencyRateSnapshotID;
        }

        /// <summary>
        /// Deletes the snapshot, and its rates with it, as the rates' foreign key cascades.
        /// </summary>
        public void RemoveByID(int snapshotID)
        {
            foreach (CurrencyRate rate in Session.Query<CurrencyRate>().Where(r => r.SnapshotID == snapshotID).ToList())
            {
                Session.Delete(rate);
            }
            Remove(Session.Query<CurrencyRateSnapshot>().Where(s => s.CurrencyRateSnapshotID == snapshotID));
        }
    }
}
