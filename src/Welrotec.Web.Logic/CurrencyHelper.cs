using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Database.API;

namespace Welrotec.Web.Logic
{
    /// <summary>
    /// The currencies that amounts are shown in.
    /// </summary>
    public static class CurrencyHelper
    {
        /// <summary>
        /// The currency of the ID, or, where no ID is given, the signed-in operator's currency (the operator's own
        /// setting, else the tenant's default currency); null where there is none.
        /// </summary>
        public static Currency LoadCurrency(IComplianceDatabaseLayer databaseLayer, int? currencyId)
        {
            var session = databaseLayer.GetXpoSession();
            if (!currencyId.HasValue)
            {
                var defaults = session.GetObjectsFromSproc<OperatorTenantDefaultCurrency>("dbo.GetOperatorTenantDefaultCurrencyID").FirstOrDefault();
                currencyId = defaults == null ? null : defaults.OperatorCurrencyID ?? defaults.TenantCurrencyID;
            }
            return currencyId.HasValue ? session.GetObjectByKey<Currency>(currencyId.Value) : null;
        }

        /// <summary>
        /// The row of dbo.GetOperatorTenantDefaultCurrencyID.
        /// </summary>
        private class OperatorTenantDefaultCurrency
        {
            public int? OperatorCurrencyID { get; set; }

            public int? TenantCurrencyID { get; set; }
        }
    }
}
