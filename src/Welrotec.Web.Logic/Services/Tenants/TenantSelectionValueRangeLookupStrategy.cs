using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels.Tenants;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;

namespace Welrotec.Web.Logic.Services.Tenants
{
    /// <summary>
    /// A class that provides the implementation for looking up and generating a value range to be used when rendering
    /// a &lt;select/&gt; drop down list.
    /// </summary>
    public class TenantSelectionValueRangeLookupStrategy : ICustomValueRangeLookupStrategy
    {
        /// <summary>
        /// Both headings share one key that no tenant entry uses, since entries carry a UID or "-".
        /// These static arrays are only concatenated, never modified.
        /// </summary>
        private static KeyValuePair<object, string>[] authorizedHeading = new[] { new KeyValuePair<object, string>("", Data.Resources.Tenants.TenantSelectionListModel.TenantUID_AuthorizedGroup) };
        private static KeyValuePair<object, string>[] unauthorizedHeading = new[] { new KeyValuePair<object, string>("", Data.Resources.Tenants.TenantSelectionListModel.TenantUID_UnauthorizedGroup) };

        private readonly ITenantService m_Tenant;

        /// <summary>
        /// Creates a new instance of the <see cref="TenantSelectionValueRangeLookupStrategy"/> class.
        /// </summary>
        /// <param name="tenant">A <see cref="ITenantService"/> instance.</param>
        public TenantSelectionValueRangeLookupStrategy(ITenantService tenant)
        {
            Ensure.ArgumentNotNull("tenant", tenant);

            m_Tenant = tenant;
        }

        /// <summary>
        /// Gets a value indicating whether to indicate if the resource can perform context-less lookup.
        /// </summary>
        public bool SupportsContextFreeLookup
        {
            get { return true; }
        }


        /// <summary>
        /// Gets a collection of value range.
        /// </summary>
        /// <returns>An enumeration of value range.</returns>
        public IList<KeyValuePair<object, string>> Lookup()
        {
            // A null TenantUID becomes "-", and grouping on that marker splits tenants into
            // authorized entries (with a UID) and unauthorized ones. A UID that is literally "-"
            // would land in the unauthorized group.
            var kvPairs = m_Tenant.GetTenantsByCurrentOperator()
                .Select(t => new KeyValuePair<object, string>(t.TenantUID ?? "-", t.TenantName))
                .GroupBy(m => (string)m.Key != "-");

            // kvPairs is deferred, so each of these two lines enumerates the tenant sequence
            // again.
            var authorized = kvPairs.Where(g => g.Key).SelectMany(g => g.AsEnumerable()).ToList();
            var unauthorized = kvPairs.Where(g => !g.Key).SelectMany(g => g.AsEnumerable()).ToList();

            var result = Enumerable.Empty<KeyValuePair<object, string>>();

            // A heading appears only above a non-empty group. Authorized entries come first, and
            // no tenants gives an empty list.
            if (authorized.Any())
            {
                result = result.Concat(authorizedHeading)
                    .Concat(authorized);
            }

            if (unauthorized.Any())
            {
                result = result.Concat(unauthorizedHeading)
                    .Concat(unauthorized);
            }

            return result.ToList();
        }

        /// <summary>
        /// Gets a collection of value range bound to the specified <paramref name="metadata"/>.
        /// </summary>
        /// <returns>An enumeration of value range.</returns>
        public IList<KeyValuePair<object, string>> Lookup(ModelMetadata metadata)
        {
            return Lookup();
        }
    }
}
