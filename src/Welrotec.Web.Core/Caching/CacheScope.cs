namespace Welrotec.Web.Core.Caching
{
    /// <summary>
    /// Who shares a cached result.
    /// </summary>
    public enum CacheScope
    {
        /// <summary>
        /// The requests made in the same culture.
        /// </summary>
        CurrentCulture
    }
}
