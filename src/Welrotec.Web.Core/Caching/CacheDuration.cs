namespace Welrotec.Web.Core.Caching
{
    /// <summary>
    /// Common cache durations, in seconds.
    /// </summary>
    public enum CacheDuration
    {
        OneHour = 3600
    }
}
