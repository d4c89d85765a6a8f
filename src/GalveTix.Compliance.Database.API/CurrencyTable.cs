using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The currencies.
    /// </summary>
    public class CurrencyTable : TableBase<Currency>
    {
        public CurrencyTable(XpoSession session)
            : base(session)
        {
        }

        /// <summary>
        /// The currency, or null.
        /// </summary>
        public Currency GetByID(int currencyID)
        {
            return Session.GetObjectByKey<Currency>(currencyID);
        }

        /// <summary>
        /// Stores the currency and answers its ID.
        /// </summary>
        public new int Save(Currency currency)
        {
            base.Save(currency);
            return currency.CurrencyID;
        }
    }
}
