using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A set of currency rates.
    /// </summary>
    public class CurrencyRateCollection : List<CurrencyRate>
    {
    }
}
