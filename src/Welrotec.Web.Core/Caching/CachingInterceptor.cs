namespace Welrotec.Web.Core.Caching
{
    /// <summary>
    /// The interceptor that caches the results of the service methods marked with <see cref="CacheAttribute"/>.
    /// </summary>
    public class CachingInterceptor
    {
    }
}
