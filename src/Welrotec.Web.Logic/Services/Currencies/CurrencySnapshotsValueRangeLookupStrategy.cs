using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using GalveTix.Compliance.Database.API;
using System.Collections.Generic;
using System.Linq;

namespace Welrotec.Web.Logic.Services.Currencies
{
    /// <summary>
    /// A strategy that determines what options are displayed for currency snapshots
    /// </summary>
    public class CurrencySnapshotsValueRangeLookupStrategy : ICustomValueRangeLookupStrategy
    {
        private ICurrencyService m_CurrencyService;

        /// <summary>
        /// Initializes a new instance of the <see cref="CurrencySnapshotsValueRangeLookupStrategy"/> class.
        /// </summary>
        /// <param name="currencyService">The Currency service.</param>
        public CurrencySnapshotsValueRangeLookupStrategy(ICurrencyService currencyService)
        {
            Ensure.ArgumentNotNull("currencyService", currencyService);

            m_CurrencyService = currencyService;
        }

        /// <summary>
        /// Gets a value indicating whether [supports context free lookup].
        /// </summary>
        /// <value>
        ///     <c>true</c> if [supports context free lookup]; otherwise, <c>false</c>.
        /// </value>
        public bool SupportsContextFreeLookup
        {
            // No metadata is needed, so both Lookup overloads return the same list.
            get { return true; }
        }

        /// <summary>
        /// Lookups this instance.
        /// </summary>
        /// <returns></returns>
        public IList<KeyValuePair<object, string>> Lookup()
        {
            // Keyed by CurrencyRateSnapshotID and labelled with FullSnapshotName, in the order
            // GetAllCurrencySnapshots returns them.
            return m_CurrencyService.GetAllCurrencySnapshots().Select(c => new KeyValuePair<object, string>(c.CurrencyRateSnapshotID, c.FullSnapshotName)).ToList();
        }

        /// <summary>
        /// Lookups the specified metadata.
        /// </summary>
        /// <param name="metadata">The metadata.</param>
        /// <returns></returns>
        public IList<KeyValuePair<object, string>> Lookup(System.Web.Mvc.ModelMetadata metadata)
        {
            // The metadata is ignored.
            return Lookup();
        }
    }
}
