namespace Welrotec.Web.Core.Caching
{
    /// <summary>
    /// Who shares a cached value.
    /// </summary>
    public enum CacheScope
    {
        /// <summary>
        /// The whole application.
        /// </summary>
        Global,

        /// <summary>
        /// The requests made in the same culture.
        /// </summary>
        CurrentCulture,

        /// <summary>
        /// The current request only.
        /// </summary>
        Context,

        /// <summary>
        /// The requests of the signed-in user.
        /// </summary>
        UserSession
    }
}
