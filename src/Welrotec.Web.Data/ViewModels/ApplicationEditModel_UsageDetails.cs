namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// How the use of an application is tracked, as its edit form shows it.
    /// </summary>
    public class ApplicationEditModel_UsageDetails
    {
        public bool NoOfTimesApplicationStarts { get; set; }

        public int ApplicationStartedCount { get; set; }

        public bool NoOfHoursApplicationIsActive { get; set; }

        public int ApplicationActiveCount { get; set; }

        public int UsagePeriod { get; set; }
    }
}
