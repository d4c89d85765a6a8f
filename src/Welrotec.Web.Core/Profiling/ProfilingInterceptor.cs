namespace Welrotec.Web.Core.Profiling
{
    /// <summary>
    /// The interceptor that times the calls of service methods while debugging.
    /// </summary>
    public class ProfilingInterceptor
    {
    }
}
