using Welrotec.Web.Core.Models;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Core;
using Welrotec.Web.Logic.Properties;
using Welrotec.Web.Logic.Services.Beacons;

namespace Welrotec.Web.Logic.Services.Sites
{
    /// <summary>
    /// This class is an implmentation of <see cref="Welrotec.Web.Core.Models.ICustomValueRangeLookupStrategy"/> for Beacon models
    /// </summary>
    internal class BeaconRangeLookupStrategy : ICustomValueRangeLookupStrategy
    {
        private IStaticValueRangeLookupStrategy m_StaticLookup;
        private Logic.Services.Beacons.IBeaconService m_beaconService;

        /// <summary>
        /// Creates a new instance of the <see cref="Welrotec.Web.Logic.Services.Sites.BeaconRangeLookupStrategy"/> class.
        /// </summary>
        /// <param name="staticLookup">Lookup service to use for static lookups.</param>
        /// <param name="beaconService">Service to use to retrieve the beacon Lookups.</param>
        public BeaconRangeLookupStrategy(IStaticValueRangeLookupStrategy staticLookup, IBeaconService beaconService)
        {
            Ensure.ArgumentNotNull("staticLookup", staticLookup);
            m_StaticLookup = staticLookup;
            
            Ensure.ArgumentNotNull("beaconService", beaconService);
            m_beaconService = beaconService;
        }

        /// <summary>
        /// This lookup does not need filtering criteria to return the range.
        /// </summary>
        public bool SupportsContextFreeLookup { get { return true; } }

        /// <summary>
        /// This method returns a list of values for the range
        /// </summary>
        /// <returns></returns>
        public IList<KeyValuePair<object, string>> Lookup()
        {
            // Each beacon is keyed by TreeKey and labelled with TreeName. Beacons that share a
            // TreeKey appear as separate entries.
            List<KeyValuePair<object, string>> returnValue = m_beaconService.GetAllBeacons().Select(v => new KeyValuePair<object, string>(v.TreeKey, v.TreeName)).ToList();
            // Adds an entry keyed 0 with the Unspecified label, so a value of 0 still has a label
            // when it matches no beacon.
            returnValue.Add(0, Resources.Unspecified);
            return returnValue;
        }

        /// <summary>
        /// This method returns a list of values for the range
        /// </summary>
        /// <returns></returns>
        public IList<KeyValuePair<object, string>> Lookup(ModelMetadata metadata)
        {
            // The metadata is ignored, so this overload returns the same list as the parameterless
            // one.
            return Lookup();
        }
    }
}
