/*
 * Provides cloud service provider choices from the computers service as ID-to-name pairs sorted by
 * name, in two forms: one with an extra on-premises entry and a grid form with providers only.
 * Both ignore model metadata.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Logic.Services.Computers;
using Welrotec.Web.Logic.Properties;

namespace Welrotec.Web.Logic.Services.PointsRules
{
    internal class CloudServiceProviderValueRangeLookupStrategy : ICustomValueRangeLookupStrategy
    {
        private IComputersService m_ComputersService;

        public CloudServiceProviderValueRangeLookupStrategy(IComputersService computersServce)
        {
            Ensure.ArgumentNotNull(nameof(computersServce), computersServce);
            m_ComputersService = computersServce;
        }

        public bool SupportsContextFreeLookup => true;

        public IList<KeyValuePair<object, string>> Lookup()
        {
            var lookup = m_ComputersService.CloudServiceProviderGetAll()
                .Select(x => new KeyValuePair<object, string> (x.CloudServiceProviderID, x.Name))
                .OrderBy(x => x.Value).ToList();
            // The on-premises entry is inserted after sorting, so it stays first whatever its
            // label; its key comes from ComputerPropertiesModel and its label from the resources,
            // and it is present even when there are no providers.
            lookup.Insert(0, new KeyValuePair<object, string>(ComputerPropertiesModel.HostedLocationOptionOnPremises, Resources.HostedLocationOption_OnPremises));
            return lookup.ToList();
        }

        public IList<KeyValuePair<object, string>> Lookup(ModelMetadata metadata)
        {
            return Lookup();
        }
    }

    /// <summary>
    /// Same provider list as above but without the on-premises entry, so it holds exactly one entry
    /// per provider.
    /// </summary>
    internal class CloudServiceProviderGridValueRangeLookupStrategy : ICustomValueRangeLookupStrategy
    {
        private IComputersService m_ComputersService;

        public CloudServiceProviderGridValueRangeLookupStrategy(IComputersService computersServce)
        {
            Ensure.ArgumentNotNull(nameof(computersServce), computersServce);
            m_ComputersService = computersServce;
        }

        public bool SupportsContextFreeLookup => true;

        public IList<KeyValuePair<object, string>> Lookup()
        {
            var lookup = m_ComputersService.CloudServiceProviderGetAll()
                .Select(x => new KeyValuePair<object, string>(x.CloudServiceProviderID, x.Name))
                .OrderBy(x => x.Value).ToList();
            return lookup.ToList();
        }

        public IList<KeyValuePair<object, string>> Lookup(ModelMetadata metadata)
        {
            return Lookup();
        }
    }
}
