namespace Welrotec.Beacon.Data.Scheduling
{
    /// <summary>
    /// The days on which a daily trigger repeats.
    /// </summary>
    public enum RepeatType
    {
        EveryDay
    }
}
