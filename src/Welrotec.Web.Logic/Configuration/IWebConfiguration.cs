using GalveTix.Compliance.Security.Sso;

namespace Welrotec.Web.Logic.Configuration
{
    /// <summary>
    /// One root for the grouped settings (data import, sign-on, Oracle and FlexAuth endpoints), so
    /// a consumer needs a single dependency to reach all of them.
    /// </summary>
    public interface IWebConfiguration : IWebConfigurationCore
    {

        IDataImportConfiguration DataImport { get; }

        ISignOnConfiguration SignOn { get; }

        IOracleInstanceApiEndpointConfiguration OracleInstanceApiEndpoint { get; }

        IFlexAuthEndpointConfiguration FlexAuthEndpoint { get; }

        /// <summary>
        /// Get-only toggle, so it cannot be switched through this interface.
        /// </summary>
        bool EnableUnsavedChangesWarning { get; }

        string GetSAPPortalUrl(string path);

        #region XAFACTORY-1045: Hide link to Simulations from admin portal

        /// <summary>
        /// <para>Answers the fully-qualified path of the admin.SimulationsPortalUrl</para>
        /// </summary>
        /// <returns>A fully-qualified path, beginning with /.</returns>
        string GetSimulationsPortalUrl(string path);

        #endregion

        /// <summary>
        /// Check whether Cognos URLs are configured
        /// </summary>
        /// <returns>True is all Cognos URLs are set and false if any are missing</returns>
        bool IsCognosConfigured();

        /// <summary>
        /// The query-string argument defaults to null, so callers may omit it.
        /// </summary>
        string GetBusinessIntelligencePortalInterfaceUrl(string additionalQueryStringParameters = null);

        /// <summary>
        /// A fixed property, unlike the interface URL above, which is built per call.
        /// </summary>
        string BusinessIntelligencePortalAuthUrl { get; }

        /// <summary>
        /// Whether or not sticky menus (hovering on the left sidebar main links to show the sub-link slideout)
        /// </summary>
        bool EnableStickyMenu { get; }
        /// <summary>
        /// Whether or not to allow sticky Grids (Column Headers become their own isolated header and stay at top as one scrolls down)
        /// </summary>
        bool EnableStickyGrids { get; }
        /// <summary>
        /// Tag manager container id to be injected to all pages
        /// </summary>
        string GtmContainerId { get; }
    }
}
