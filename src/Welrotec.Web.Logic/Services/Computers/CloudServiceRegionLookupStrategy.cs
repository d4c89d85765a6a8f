/*
 * Lists cloud regions as choices by mapping each region from the computers service to its ID and
 * name and sorting by name; both Lookup overloads return the same result, the metadata one by
 * delegating.
 */
using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Logic.Services.Computers;
using System.Linq;
using System.Collections.Generic;
using GalveTix.Compliance.Security.Common;
using System.Web.Mvc;

namespace Welrotec.Web.Logic.Services.Computers
{
    internal class CloudServiceRegionLookupStrategy : ICustomValueRangeLookupStrategy
    {
        private IComputersService m_ComputersService;

        public CloudServiceRegionLookupStrategy(IComputersService computersService)
        {
            Ensure.ArgumentNotNull(nameof(computersService), computersService);
            m_ComputersService = computersService;
        }

        public bool SupportsContextFreeLookup => true;

        public IList<KeyValuePair<object, string>> Lookup()
        {
            var lookup =  m_ComputersService.CloudServiceRegionGetAll()
                .Select(x => new KeyValuePair<object, string>(x.CloudServiceRegionID, x.Name))
                .OrderBy(x => x.Value).ToList();
            // The sorted list is copied once more before it is returned, so each call hands back a
            // new list the caller may change.
            return lookup.ToList();
        }

        public IList<KeyValuePair<object, string>> Lookup(ModelMetadata metadata)
        {
            return Lookup();
        }
    }
}
