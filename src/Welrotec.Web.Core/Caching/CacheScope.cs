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
        /// A list shared by the whole application.
        /// </summary>
        GlobalList,

        /// <summary>
        /// A list kept for each culture.
        /// </summary>
        CultureList,

        /// <summary>
        /// The whole application, as long as it runs.
        /// </summary>
        Application,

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
        UserSession,

        /// <summary>
        /// The requests of the signed-in operator.
        /// </summary>
        Operator,

        /// <summary>
        /// The requests made for the same tenant.
        /// </summary>
        Tenant,

        /// <summary>
        /// The requests made for the same tenant, invalidated when its settings change.
        /// </summary>
        TenantSettings,

        /// <summary>
        /// Reference data, the same for all.
        /// </summary>
        Reference,

        /// <summary>
        /// The requests of the signed-in user's session.
        /// </summary>
        Session,

        /// <summary>
        /// The whole server, for every tenant and user.
        /// </summary>
        Server,

        /// <summary>
        /// The whole site, for every tenant and user.
        /// </summary>
        SiteWide,

        /// <summary>
        /// The requests of the signed-in user.
        /// </summary>
        User,

        /// <summary>
        /// The whole site.
        /// </summary>
        Site,

        /// <summary>
        /// The running process.
        /// </summary>
        Process,

        /// <summary>
        /// The client's browser.
        /// </summary>
        Client,

        /// <summary>
        /// The requests made in the same language.
        /// </summary>
        Localization,

        /// <summary>
        /// The database the tenant's data is in.
        /// </summary>
        Database,

        /// <summary>
        /// The running instance of the application.
        /// </summary>
        Instance
    }
}
