namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// The intervals the FNMEA feature usage summary is summarised by (None: the whole period in one row).
    /// </summary>
    public enum FNMEASummaryPeriod
    {
        None,

        Day,

        Week,

        Month,
    }
}
