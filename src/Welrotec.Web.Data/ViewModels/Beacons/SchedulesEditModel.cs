using System;
using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Data.ViewModels.Beacons
{
    /// <summary>
    /// A schedule as it is edited: its frequency (a <see cref="ScheduleFrequency"/> key), time, delay and days.
    /// </summary>
    public class SchedulesEditModel
    {
        public SchedulesEditModel()
        {
            Frequency = new StringWithKey<int>(0);
            Every = new StringWithKey<int>(0);
            Hours = new StringWithKey<int>(0);
            WeeklyFrequencies = new ScheduleWeeklyFrequency();
            MonthlyFrequencies = new ScheduleMonthlyFrequency();
        }

        public StringWithKey<int> Frequency { get; set; }

        public StringWithKey<int> Every { get; set; }

        /// <summary>
        /// The unit of <see cref="TimeDuration"/>: 0 minutes, 1 hours.
        /// </summary>
        public StringWithKey<int> Hours { get; set; }

        public DateTime Time { get; set; }

        public int TimeDuration { get; set; }

        public ScheduleWeeklyFrequency WeeklyFrequencies { get; set; }

        public ScheduleMonthlyFrequency MonthlyFrequencies { get; set; }

        /// <summary>
        /// Chooses the frequency.
        /// </summary>
        public void SelectFrequency(ScheduleFrequency frequency)
        {
            Frequency.Key = (int)frequency;
        }
    }
}
