namespace Welrotec.Web.Data.ViewModels.Beacons
{
    /// <summary>
    /// The days of the week of a weekly schedule.
    /// </summary>
    public class ScheduleWeeklyFrequency
    {
        public bool Monday { get; set; }

        public bool Tuesday { get; set; }

        public bool Wednesday { get; set; }

        public bool Thursday { get; set; }

        public bool Friday { get; set; }

        public bool Saturday { get; set; }

        public bool Sunday { get; set; }
    }
}
