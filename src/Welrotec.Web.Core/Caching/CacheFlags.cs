using System;

namespace Welrotec.Web.Core.Caching
{
    /// <summary>
    /// Options of a cached service method (<see cref="CacheAttribute"/>).
    /// </summary>
    [Flags]
    public enum CacheFlags
    {
        None = 0
    }
}
