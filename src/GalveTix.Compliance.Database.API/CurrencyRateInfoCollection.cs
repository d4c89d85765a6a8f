using System.Collections.Generic;
using System.Linq;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of currency rates.
    /// </summary>
    public class CurrencyRateInfoCollection : List<CurrencyRateInfo>
    {
        /// <summary>
        /// The rate of the ID, or null where the list does not hold it.
        /// </summary>
        public CurrencyRateInfo LookupByID(int currencyRateID)
        {
            return this.FirstOrDefault(r => r.CurrencyRateID == currencyRateID);
        }
    }
}
