using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using GalveTix.Compliance.Database.API;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;

namespace Welrotec.Web.Logic.Services.Computers
{
    /// <summary>
    /// Looks up the compliance computer types that can be assigned to a computer, based on its inventory device type.
    /// </summary>
    public class UnsupportedComplianceComputerTypeValueRangeLookupStrategy : ICustomValueRangeLookupStrategy
    {
        private IStaticValueRangeLookupStrategy m_StaticLookup;

        public UnsupportedComplianceComputerTypeValueRangeLookupStrategy( IStaticValueRangeLookupStrategy staticLookup )
        {
            Ensure.ArgumentNotNull( "staticLookup", staticLookup );
            m_StaticLookup = staticLookup;
        }

        /// <summary>
        /// Flag indicating whether this instance supports the context free lookup.
        /// </summary>
        /// <value>
        /// <c>true</c> if supports context free lookup; otherwise, <c>false</c>.
        /// </value>
        public bool SupportsContextFreeLookup
        {
            // Only the metadata overload works. The context-free Lookup() throws.
            get { return false; }
        }

        /// <summary>
        /// Lookups this instance.
        /// </summary>
        /// <returns></returns>
        public IList<KeyValuePair<object, string>> Lookup()
        {
            // Callers must go through Lookup(ModelMetadata), which needs the parent model.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Lookups the specified meta data.
        /// </summary>
        /// <param name="metadata">The meta data.</param>
        /// <returns></returns>
        public IList<KeyValuePair<object, string>> Lookup( ModelMetadata metadata )
        {
            // Any parent model of another type makes this cast throw. A null parent gets the
            // filtered list.
            var parentModel = (ComputerPropertiesModel)metadata.GetParentModel();
            IList<KeyValuePair<object, string>> results = m_StaticLookup.Lookup( typeof( ComplianceComputerType ) );
            // For these inventory device types every compliance computer type is offered,
            // unfiltered.
            if (parentModel != null && (parentModel.InventoryDeviceType == 4 || parentModel.InventoryDeviceType == 6 || parentModel.InventoryDeviceType == 7))
            {
               return results.ToList();
            }
            else
            {
                //Only show inventory  device types supported within classification
                return results.Where(l => ComputersService.IsInventoryDeviceTypeSupported((int)l.Key)).ToList();
            }
        }
    }
}
