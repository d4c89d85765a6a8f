using System;
using System.Xml.Serialization;

namespace Welrotec.Beacon.Data.Scheduling
{
    /// <summary>
    /// When a beacon rule or the inventory agent runs: its triggers, each list holding the triggers of one kind.
    /// Stored as XML (<see cref="XmlSerializer"/>).
    /// </summary>
    public class Schedule
    {
        /// <summary>
        /// Whether a missed run is made up for.
        /// </summary>
        public enum CatchupMode
        {
            NoCatchup,

            CatchupWithin30Mins
        }

        public Schedule()
        {
            PeriodicTriggers = new TriggerList<PeriodicRuleTrigger>();
            DailyTriggers = new TriggerList<DailyRuleTrigger>();
            WeeklyTriggers = new TriggerList<WeeklyRuleTrigger>();
            MonthlyTriggers = new TriggerList<MonthlyRuleTrigger>();
        }

        public TriggerList<PeriodicRuleTrigger> PeriodicTriggers { get; set; }

        public TriggerList<DailyRuleTrigger> DailyTriggers { get; set; }

        public TriggerList<WeeklyRuleTrigger> WeeklyTriggers { get; set; }

        public TriggerList<MonthlyRuleTrigger> MonthlyTriggers { get; set; }

        public bool NoRerunAfterSuccess { get; set; }

        [XmlIgnore]
        public TimeSpan DelayRerunAfterSuccess { get; set; }

        /// <summary>
        /// <see cref="DelayRerunAfterSuccess"/> as it is stored in the XML.
        /// </summary>
        [XmlElement("DelayRerunAfterSuccess")]
        public string DelayRerunAfterSuccessText
        {
            get { return DelayRerunAfterSuccess.ToString(); }
            set { DelayRerunAfterSuccess = TimeSpan.Parse(value); }
        }

        public CatchupMode Catchup { get; set; }
    }
}
