using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels.CurrencyEditor;
using System.Collections.Generic;
using System.Linq;

namespace Welrotec.Web.Logic.Services.Currencies
{
	/// <summary>
	/// A strategy which determines what fields are shown for rates for the active currency
	/// </summary>
	public class ActiveCurrenciesForRateValueRangeLookupStrategy : ICustomValueRangeLookupStrategy
	{
		private ICurrencyService m_CurrencyService;

		/// <summary>
		/// Initializes a new instance of the <see cref="ActiveCurrenciesForRateValueRangeLookupStrategy"/> class.
		/// </summary>
		/// <param name="currencyService">The Currency service.</param>
		public ActiveCurrenciesForRateValueRangeLookupStrategy(ICurrencyService currencyService)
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
			// True because Lookup works without metadata by passing a null rate ID.
			get { return true; }
		}

		/// <summary>
		/// Lookups this instance.
		/// </summary>
		/// <returns></returns>
		public IList<KeyValuePair<object, string>> Lookup()
		{
			// No ModelMetadata is available here, so no ID can be obtained
			return GetSiblingRatesInSnapshot();
		}

		/// <summary>
		/// Lookups the specified metadata.
		/// </summary>
		/// <param name="metadata">The metadata.</param>
		/// <returns></returns>
		public IList<KeyValuePair<object, string>> Lookup(System.Web.Mvc.ModelMetadata metadata)
		{
			// The ModelMetadata holds the rate ID, so it can be passed on.
			return GetSiblingRatesInSnapshot((int?)metadata.Model);
		}

		/// <summary>
		/// The parameterless Lookup passes a null rateID, and GetSiblingRates receives it
		/// unchanged. Lookup(metadata) casts metadata.Model to int?, so a model of another type
		/// throws before this call.
		/// </summary>
		private IList<KeyValuePair<object, string>> GetSiblingRatesInSnapshot(int? rateID = null)
		{
			// The key is the rate object itself rather than an ID, labelled with its
			// CurrencyDisplayName.
			return m_CurrencyService
				.GetSiblingRates(rateID)
				.Select(rate => new KeyValuePair<object, string>(rate, rate.CurrencyDisplayName))
				.ToList();						
		}
	}
}
