using System;

namespace Welrotec.Web.Core.Caching
{
    /// <summary>
    /// Marks a service method whose results may be cached, in a scope, for a number of seconds.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class CacheAttribute : Attribute
    {
        public CacheAttribute(CacheScope scope, int durationSeconds)
        {
            Scope = scope;
            DurationSeconds = durationSeconds;
        }

        public CacheScope Scope { get; private set; }

        public int DurationSeconds { get; private set; }
    }
}
