namespace Welrotec.Web.Data.ViewModels.CognosLicense
{
    /// <summary>
    /// The limits and the usage of the business reporting portal's roles; a null limit is unlimited.
    /// </summary>
    public class CognosLicense
    {
        public int? AdminLimit { get; set; }

        public int? AnalyticsExplorerLimit { get; set; }

        public int? AnalyticsUserLimit { get; set; }

        public int AdminUsage { get; set; }

        public int AnalyticsExplorerUsage { get; set; }

        public int AnalyticsUserUsage { get; set; }

        /// <summary>
        /// The limit as it is shown beside a privilege: its number, or "unlimited" where it is null.
        /// </summary>
        public static string ToLimitString(int? limit)
        {
            return limit.HasValue ? limit.Value.ToString(System.Globalization.CultureInfo.CurrentCulture) : "unlimited";
        }
    }
}
