using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Core;
using GalveTix.Compliance.Database.API;

namespace Welrotec.Web.Logic.Services.Computers
{
    /// <summary>
    /// Offers only the compliance computer types for which
    /// ComputersService.IsInventoryDeviceTypeSupported returns true.
    /// </summary>
    public class ComplianceComputerTypeValueRangeLookupStrategy : ICustomValueRangeLookupStrategy
    {
        private IStaticValueRangeLookupStrategy m_StaticLookup;

        /// <summary>
        /// Initializes a new instance of the <see cref="ComplianceComputerTypeValueRangeLookupStrategy"/> class.
        /// </summary>
        /// <param name="staticLookup">Static lookup strategy</param>
        public ComplianceComputerTypeValueRangeLookupStrategy(IStaticValueRangeLookupStrategy staticLookup)
        {
            Ensure.ArgumentNotNull("staticLookup", staticLookup);
            m_StaticLookup = staticLookup;
        }

        /// <summary>
        /// Gets a value indicating whether the strategy supports context free lookups. If this value is <c>true</c>,
        /// the <see cref="Lookup()"/> method will return the values, otherwise the lookup has to be performed
        /// with the <see cref="Lookup(ModelMetadata)"/> method. 
        /// </summary>
        public bool SupportsContextFreeLookup
        {
            get { return true; }
        }

        /// <summary>
        /// Performs a lookup in a context free manner. 
        /// </summary>
        /// <returns>List of available value ranges</returns>
        public IList<KeyValuePair<object, string>> Lookup()
        {
            IList<KeyValuePair<object, string>> values = m_StaticLookup.Lookup(typeof(ComplianceComputerType), null, null);
            // Each key must unbox as int, or the cast throws. The static lookup's order is kept,
            // and the list is empty when no type is supported.
            return values.Where(l => ComputersService.IsInventoryDeviceTypeSupported((int)l.Key)).ToList();
        }

        /// <summary>
        /// Performs a lookup taking the current model metadata into account.
        /// </summary>
        /// <param name="metadata">Model metadata</param>
        /// <returns>List of available value ranges</returns>
        public IList<KeyValuePair<object, string>> Lookup(ModelMetadata metadata)
        {
            // The metadata is ignored, so every context gets the same list.
            return Lookup();
        }
    }
}
