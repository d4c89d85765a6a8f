/*
 * Supplies the cluster types from the static table lookup, minus the entries whose keys are listed
 * in s_IgnoredTypes. The metadata overload ignores its argument and returns the same filtered
 * list.
 */
extern alias GalveTixDatabaseAPI;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using GalveTix.Compliance.Database.API;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;

namespace Welrotec.Web.Logic.Services.Computers
{
    public class ClusterTypeValueRangeLookupStrategy : ICustomValueRangeLookupStrategy
    {
        private IStaticValueRangeLookupStrategy m_StaticLookup;
        /// <summary>
        /// Keys to drop from the static lookup result, matched against each entry's key after it is
        /// unboxed to int.
        /// </summary>
        private static readonly int[] s_IgnoredTypes = new int[] { 3, 4 };

        public ClusterTypeValueRangeLookupStrategy( IStaticValueRangeLookupStrategy staticLookup )
        {
            Ensure.ArgumentNotNull( "staticLookup", staticLookup );
            m_StaticLookup = staticLookup;
        }

        public bool SupportsContextFreeLookup
        {
            get { return true; }
        }

        public IList<KeyValuePair<object, string>> Lookup()
        {
            IList<KeyValuePair<object, string>> results = m_StaticLookup.Lookup( typeof( ClusterType ) );
            // The static lookup's order is kept. Each key must be a boxed int, or the cast throws.
            return results.Where( l => !s_IgnoredTypes.Contains( (int)l.Key ) ).ToList();
        }

        public IList<KeyValuePair<object, string>> Lookup( ModelMetadata metadata )
        {
            return Lookup();
        }
    }
}
