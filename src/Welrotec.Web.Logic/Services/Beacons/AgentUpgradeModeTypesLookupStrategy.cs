/*
 * Supplies the options for agent upgrade mode by asking the resource lookup for the entries of the
 * AgentUpgradeModeTypes enum. The list does not depend on context, so the metadata overload
 * returns the same result as the parameterless one.
 */
using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels.Beacons.IMSettings;
using System.Collections.Generic;
using System.Web.Mvc;

namespace Welrotec.Web.Logic.Services.Beacons
{
    public class AgentUpgradeModeTypesLookupStrategy : ICustomValueRangeLookupStrategy
    {
        /// <summary>
        /// Required; the constructor rejects null.
        /// </summary>
        private IResourceValueRangeLookupStrategy m_ResourceLookup;

        public AgentUpgradeModeTypesLookupStrategy(IResourceValueRangeLookupStrategy resourceLookup)
        {
            Ensure.ArgumentNotNull("resourceLookup", resourceLookup);
            this.m_ResourceLookup = resourceLookup;
        }

        public bool SupportsContextFreeLookup
        {
            get
            {
                return true;
            }
        }

        public IList<KeyValuePair<object, string>> Lookup()
        {
            return m_ResourceLookup.LookupForEnum(typeof(AgentUpgradeModeTypes));
        }

        public IList<KeyValuePair<object, string>> Lookup(ModelMetadata metadata)
        {
            return Lookup();
        }
    }
}
