namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// The level of the enterprise groups by which the dashboard groups compliance.
    /// </summary>
    public enum DashboardGroupLevelType
    {
        FirstLevel = 1,

        SecondLevel
    }
}
