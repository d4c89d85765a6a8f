namespace Welrotec.Beacon.Data.Scheduling
{
    /// <summary>
    /// A day of the week.
    /// </summary>
    public enum DayOfTheWeek
    {
        Sunday,

        Monday,

        Tuesday,

        Wednesday,

        Thursday,

        Friday,

        Saturday
    }
}
