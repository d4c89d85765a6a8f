using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Data.ViewModels.Beacons
{
    /// <summary>
    /// The day of the month of a monthly schedule: a date, or the n-th day of a week.
    /// </summary>
    public class ScheduleMonthlyFrequency
    {
        public ScheduleMonthlyFrequency()
        {
            DayForNthWeek = new StringWithKey<int>(0);
            NthDayOfMonth = new StringWithKey<int>(0);
        }

        public bool SetDatePerMonthOption { get; set; }

        public string OnDayForNthWeek { get; set; }

        public string OnNthWeekForDay { get; set; }

        public StringWithKey<int> DayForNthWeek { get; set; }

        public StringWithKey<int> NthDayOfMonth { get; set; }

        public int OnDatePerMonth { get; set; }
    }
}
