namespace Welrotec.Web.Core.Caching
{
    /// <summary>
    /// What a cached value varies by.
    /// </summary>
    public enum CacheVariance
    {
        Culture
    }
}
