using System;
using System.Collections.Generic;
using System.Linq;

using GalveTix.Compliance.Database.API;

using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Logic.Services.Licenses;

namespace Welrotec.Web.Logic.Services.Applications
{
    /// <summary>
    /// Custom lookup strategy for populating session values with CALS only.
    /// </summary>
    public class CALLicenseTypeRangeLookupStrategy : ICustomValueRangeLookupStrategy, IDisposable
    {
        /// <summary>
        /// Only SoftwareLicenseType entries whose integer key is in this set are offered. Adding a
        /// key here widens the list with no other change needed.
        /// </summary>
        private static readonly HashSet<int> licenseTypeKeys =
            new HashSet<int>(new[]
                                 {
                                     40,
                                     39,
                                     42
                                 });

        private IStaticValueRangeLookupStrategy m_StaticLookup;
        private ILicensesService m_licensesService;
        
        public CALLicenseTypeRangeLookupStrategy(IStaticValueRangeLookupStrategy staticLookup)
        {
            Ensure.ArgumentNotNull(@"staticLookup", staticLookup);
            m_StaticLookup = staticLookup;
        }

        /// <summary>
        /// A flag indicating that the lookup strategy does not support context free lookup
        /// </summary>
        public bool SupportsContextFreeLookup { get { return false; } }

        /// <summary>
        /// Performs the lookup and any expensive database caching work that may be required
        /// </summary>
        /// <returns></returns>
        public IList<KeyValuePair<object, string>> Lookup()
        {
            // Each key must unbox as int, or the cast throws. The result keeps whatever order the
            // static lookup returns.
            return m_StaticLookup.Lookup(typeof(SoftwareLicenseType))
                                        .Where(t => licenseTypeKeys.Contains((int)t.Key))
                                        .ToList();
        }

        /// <summary>
        /// A metadata-based signature for the lookup.
        /// </summary>
        /// <param name="metadata"></param>
        /// <returns></returns>
        public IList<KeyValuePair<object, string>> Lookup(System.Web.Mvc.ModelMetadata metadata)
        {
            // The metadata is ignored, so this returns the same list as the context-free overload.
            return Lookup();
        }

        #region Dispose related

        //Implement IDisposable.
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The finalizer passes disposing as false and skips this block, so the service is
                // released only by an explicit Dispose. Setting the field to null makes repeated
                // Dispose calls no-ops.
                if (m_licensesService != null)
                {
                    m_licensesService.Dispose();
                    m_licensesService = null;
                }
            }
        }

        // Destructor
        ~CALLicenseTypeRangeLookupStrategy()
        {
            Dispose(false);
        }
        #endregion
    }
}
