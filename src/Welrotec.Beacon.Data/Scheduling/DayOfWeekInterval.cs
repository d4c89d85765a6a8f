namespace Welrotec.Beacon.Data.Scheduling
{
    /// <summary>
    /// Which week of a month.
    /// </summary>
    public enum DayOfWeekInterval
    {
        First,

        Second,

        Third,

        Fourth,

        Last
    }
}
