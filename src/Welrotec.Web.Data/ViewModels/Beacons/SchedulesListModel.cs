/*
 * Holds a rule's schedule as the rules list shows it. Frequency is the enum itself rather than the
 * editor's keyed value, and the monthly fields repeat those of ScheduleMonthlyFrequency.
 */
using System;

namespace Welrotec.Web.Data.ViewModels.Beacons
{
    /// <summary>
    /// A beacon rule's schedule as the list of rules shows it.
    /// </summary>
    public class SchedulesListModel
    {
        public ScheduleFrequency Frequency { get; set; }

        public DateTime Time { get; set; }

        /// <summary>
        /// WithinHrs and WithinMin split a time window into hours and minutes.
        /// </summary>
        public int WithinHrs { get; set; }

        public int WithinMin { get; set; }

        public string Every { get; set; }

        public string[] DaysOfWeek { get; set; }

        public int[] DaysOfMonth { get; set; }

        public bool SetDatePerMonthOption { get; set; }

        public string OnDayForNthWeek { get; set; }

        public string OnNthWeekForDay { get; set; }

        public int OnDatePerMonth { get; set; }
    }
}
