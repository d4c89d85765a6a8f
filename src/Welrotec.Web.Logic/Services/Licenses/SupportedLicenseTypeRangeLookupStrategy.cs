using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;

namespace Welrotec.Web.Logic.Services.Licenses
{
	/// <summary>
	/// This lookup delegate is for any service that requires a range of values from licenses types.
	/// </summary>
	public class SupportedLicenseTypeRangeLookupStrategy : ICustomValueRangeLookupStrategy
	{
		private ILicensesService m_LicenseService;

		/// <summary>
		/// Initializes a new instance of the <see cref="SupportedLicenseTypeRangeLookupStrategy" /> class.
		/// </summary>
		/// <param name="licenseService">The license service.</param>
		public SupportedLicenseTypeRangeLookupStrategy(
			ILicensesService licenseService)
		{
			// A null service is rejected at construction rather than on the first lookup.
			Ensure.ArgumentNotNull("licenseService", licenseService);

			m_LicenseService = licenseService;
		}

		/// <summary>
		/// Gets a value indicating whether this instance supports context free lookup.
		/// </summary>
		/// <value>
		///     <c>true</c> if this instance supports context free lookup; otherwise, <c>false</c>.
		/// </value>
		public bool SupportsContextFreeLookup
		{
			get { return false; }
		}

		/// <summary>
		/// Returns a collection of values for a given metadata selection.
		/// </summary>
		/// <returns></returns>
		public IList<KeyValuePair<object, string>> Lookup()
		{
			var results = new List<KeyValuePair<object, string>>();
			var licenseTypes = m_LicenseService.GetAllLicenseTypes();

			// Pairs each license type ID with its display name, in the order GetAllLicenseTypes
			// returns them. No license types gives an empty list, not null.
			results = licenseTypes.Select(r => new KeyValuePair<object, string>(r.ID, r.DisplayName)).ToList();

			return results;
		}

		/// <summary>
		/// Lookups the specified metadata.
		/// </summary>
		/// <param name="metadata">The metadata.</param>
		/// <returns></returns>
		public IList<KeyValuePair<object, string>> Lookup(ModelMetadata metadata)
		{
			// The metadata is ignored, so every caller gets the full list of license types.
			return Lookup();
		}
	}
}
