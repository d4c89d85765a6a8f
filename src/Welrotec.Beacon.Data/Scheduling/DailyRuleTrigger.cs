namespace Welrotec.Beacon.Data.Scheduling
{
    /// <summary>
    /// A trigger every n-th day.
    /// </summary>
    public class DailyRuleTrigger : RuleTriggerBase
    {
        public int RepeatInterval { get; set; }

        public RepeatType SelectedRepeatType { get; set; }
    }
}
