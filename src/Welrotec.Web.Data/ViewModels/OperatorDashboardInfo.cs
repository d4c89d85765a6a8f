namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// The template the operator's dashboard was made from, and whether it has changed since.
    /// </summary>
    public struct OperatorDashboardInfo
    {
        public string DashboardTemplateName { get; set; }

        public int OriginalDashboardVersion { get; set; }

        public int LatestDashboardVersion { get; set; }

        public bool IsModified { get; set; }
    }
}
