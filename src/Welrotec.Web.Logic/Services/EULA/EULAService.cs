using Welrotec.Web.Core;
using Welrotec.Web.Core.Caching;
using Welrotec.Web.Logic.Persistence;
using GalveTix.Compliance.Database.API;
using System.Web;

namespace Welrotec.Web.Logic.Services.EULA
{
    /// <summary>
    /// Tracks a tenant-wide EULA agreement held in compliance tenant setting 134.
    /// </summary>
    public class EULAService : LogicServiceBase<IEULAService>, IEULAService
    {
        private const string c_HasAgreed = "1";

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="database">Compliance database layer.</param>
        public EULAService(IComplianceDatabaseLayer database)
            : base(database)
        {
        }

        /// <summary>
        /// Determines whether the user has previously agreed to the EULA.
        /// </summary>
        /// <returns>True if the user has agreed to the EULA.</returns>
        [Cache(CacheScope.Site, 60 * 60, key: "EULA")]
        public bool HasAgreedToEULA()
        {
            // Must match the setting number used in AgreeToEULA.
            const int eulaSetting = 134;
            const string hasAgreed = c_HasAgreed;

            // A value other than "1", including an empty or missing one, counts as not agreed.
            string agreed = GetComplianceTenantSetting(eulaSetting);
            return agreed == hasAgreed;
        }

        /// <summary>
        /// Agrees to the EULA.
        /// </summary>
        public void AgreeToEULA()
        {
            const int eulaSetting = 134;
            const string hasAgreed = c_HasAgreed;
            SetComplianceTenantSetting(eulaSetting, hasAgreed);
            // Clears the site-wide cached answer. Without this, a cached false would last up to 60
            // * 60 = 3600 of the cache's time units.
            InvalidateCache();
        }

        public void InvalidateCache()
        {
            HttpContext.Current.Cache.Invalidate(CacheScope.Site, "EULA");
        }
    }
}
