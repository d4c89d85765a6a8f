namespace Welrotec.Beacon.Data.Scheduling
{
    /// <summary>
    /// The n-th day of a week in a month, such as the second Tuesday.
    /// </summary>
    public class WeekDay
    {
        public DayOfWeekInterval WeekInterval { get; set; }

        public DayOfTheWeek WeekName { get; set; }
    }
}
