using System.Collections.Generic;

namespace Welrotec.Beacon.Data.Scheduling
{
    /// <summary>
    /// A trigger in chosen months, on chosen dates or on the n-th day of a week.
    /// </summary>
    public class MonthlyRuleTrigger : RuleTriggerBase
    {
        public MonthlyRuleTrigger()
        {
            SelectedMonths = new List<MonthName>();
            SelectedWeekDay = new WeekDay();
        }

        public List<string> Days { get; set; }

        public WeekDay SelectedWeekDay { get; set; }

        public List<MonthName> SelectedMonths { get; set; }
    }
}
