using System;

namespace Welrotec.Web.Core.Caching
{
    /// <summary>
    /// Marks a service method whose results may be cached, in a scope, for a number of seconds.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class CacheAttribute : Attribute
    {
        /// <summary>
        /// Results cached for the request's context.
        /// </summary>
        public CacheAttribute()
            : this(CacheScope.Context)
        {
        }

        /// <summary>
        /// Results cached in the scope for as long as the cache keeps them.
        /// </summary>
        public CacheAttribute(CacheScope scope)
            : this(scope, 0, null)
        {
        }

        public CacheAttribute(CacheScope scope, int durationSeconds)
            : this(scope, durationSeconds, null)
        {
        }

        /// <param name="key">The key under which <see cref="CacheExtensions.Invalidate"/> removes the results.</param>
        public CacheAttribute(CacheScope scope, int durationSeconds, string key)
        {
            Scope = scope;
            DurationSeconds = durationSeconds;
            DependencyKey = key;
        }

        /// <param name="dependencyKey">The key under which <see cref="CacheExtensions.Invalidate"/> removes the results.</param>
        /// <param name="flags">Options of the caching.</param>
        public CacheAttribute(CacheScope scope, int durationInSeconds = 0, string dependencyKey = null, CacheFlags flags = CacheFlags.None)
            : this(scope, durationInSeconds, dependencyKey)
        {
            Flags = flags;
        }

        /// <summary>
        /// Caches the results for the duration, varying as given.
        /// </summary>
        /// <param name="variance">What the cached results vary by.</param>
        public CacheAttribute(CacheScope scope, int durationSeconds, CacheVariance variance)
            : this(scope, durationSeconds, (string)null)
        {
            Variance = variance;
        }

        /// <summary>
        /// Caches the results for the duration under a name of their own, with the options given.
        /// </summary>
        /// <param name="cachedName">The name under which the results are kept, so that methods sharing it are invalidated together.</param>
        public CacheAttribute(CacheScope scope, int durationInSeconds, CacheFlags cacheFlags = CacheFlags.None, string cachedName = null)
            : this(scope, durationInSeconds, cachedName)
        {
            Flags = cacheFlags;
        }

        public CacheScope Scope { get; private set; }

        public CacheVariance Variance { get; private set; }

        public int DurationSeconds { get; private set; }

        public string DependencyKey { get; private set; }

        public CacheFlags Flags { get; private set; }
    }
}
