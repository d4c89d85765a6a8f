/*
 * Offers Region values keyed by their display names, with a blank entry first.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Security.Common;

namespace Welrotec.Web.Logic.Services.EnterpriseGroups
{
    internal class RegionRangeLookupStrategy : ICustomValueRangeLookupStrategy
    {
        private IStaticValueRangeLookupStrategy m_StaticRangeLookupService;

        public RegionRangeLookupStrategy(IStaticValueRangeLookupStrategy staticLookup)
        {
            Ensure.ArgumentNotNull(nameof(staticLookup), staticLookup);
            m_StaticRangeLookupService = staticLookup;
        }

        public bool SupportsContextFreeLookup => true;

        public IList<KeyValuePair<object, string>> Lookup()
        {
            var regionlookup = m_StaticRangeLookupService
                .Lookup(typeof(Region), null, null)
                .ToList();
            // Both key and value are the display name, so a selected value is the name text rather
            // than the static lookup's original key.
            var newlookup = regionlookup.Select(r => new KeyValuePair<object, string>(r.Value, r.Value))
                .ToList();
            // The blank entry has the string key "-1" and goes first, so the result holds one more
            // entry than there are regions, and only that entry when there are none.
            newlookup.Insert(0, new KeyValuePair<object, string>("-1", string.Empty));
            return newlookup.ToList();
        }

        public IList<KeyValuePair<object, string>> Lookup(ModelMetadata metadata)
        {
            return Lookup();
        }
    }
}
