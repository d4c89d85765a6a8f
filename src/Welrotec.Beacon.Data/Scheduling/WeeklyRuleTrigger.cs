using System.Collections.Generic;

namespace Welrotec.Beacon.Data.Scheduling
{
    /// <summary>
    /// A trigger on chosen days of the week.
    /// </summary>
    public class WeeklyRuleTrigger : RuleTriggerBase
    {
        public WeeklyRuleTrigger()
        {
            SelectedDays = new List<DayOfTheWeek>();
        }

        public List<DayOfTheWeek> SelectedDays { get; set; }
    }
}
