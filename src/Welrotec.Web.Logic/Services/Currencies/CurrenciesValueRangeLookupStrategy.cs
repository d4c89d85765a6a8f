using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using GalveTix.Compliance.Database.API;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welrotec.Web.Logic.Services.Currencies
{
    /// <summary>
    /// A strategy that determines what options are displayed for the currencies in the bulk rate currency view model
    /// </summary>
    public class CurrenciesValueRangeLookupStrategy : ICustomValueRangeLookupStrategy
    {
        private ICurrencyService m_CurrencyService;

        /// <summary>
        /// Initializes a new instance of the <see cref="CurrenciesValueRangeLookupStrategy"/> class.
        /// </summary>
        /// <param name="currencyService">The Currency service.</param>
        public CurrenciesValueRangeLookupStrategy(ICurrencyService currencyService)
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
            // Lookup reads the edit model from view data, so it cannot run without metadata and
            // the parameterless overload throws.
            get { return false; }
        }

        /// <summary>
        /// Lookups this instance.
        /// </summary>
        /// <returns></returns>
        public IList<KeyValuePair<object, string>> Lookup()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Lookups the specified metadata.
        /// </summary>
        /// <param name="metadata">The metadata.</param>
        /// <returns></returns>
        public IList<KeyValuePair<object, string>> Lookup(System.Web.Mvc.ModelMetadata metadata)
        {
            // Stays null for a single-currency model. Otherwise it is true when editing and false
            // when creating, and is passed as-is to GetCurrencies.
            bool? showInactive = null;
            var viewData = (System.Web.Mvc.ViewDataDictionary)metadata.AdditionalValues["Model_ViewData"];
            // The view data's model must be a CurrencyEditModel, or the cast throws. A null model
            // throws at IsSingleCurrency.
            var model = (CurrencyEditModel)viewData.Model;
            if (!model.IsSingleCurrency)
            {
                if (model.IsEdit)
                {
                    showInactive = true;
                }
                else
                {
                    showInactive = false;
                }
            }
            // Options are keyed by CurrencyID and labelled with CurrencyName.
            return m_CurrencyService.GetCurrencies(showInactive)
                .Select(cur => new KeyValuePair<object, string>(cur.CurrencyID, cur.CurrencyName))
                .ToList();
        }
    }
}
