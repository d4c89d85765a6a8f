using System;

namespace Welrotec.Web.Core.Caching
{
    /// <summary>
    /// Options of a cached service method (<see cref="CacheAttribute"/>).
    /// </summary>
    [Flags]
    public enum CacheFlags
    {
        None = 0,

        /// <summary>
        /// The results are cached apart for each set of arguments.
        /// </summary>
        Filtered = 1
    }
}
