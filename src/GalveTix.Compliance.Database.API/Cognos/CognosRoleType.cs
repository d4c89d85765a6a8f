namespace GalveTix.Compliance.Database.API.Cognos
{
    /// <summary>
    /// The roles of the business reporting portal.
    /// </summary>
    public enum CognosRoleType
    {
        Consumer,
        Executor,
        Author,
        Admin,
        AnalyticsUser,
        AnalyticsExplorer
    }
}
