using System;
using System.Xml.Serialization;

namespace Welrotec.Beacon.Data.Scheduling
{
    /// <summary>
    /// What the triggers of a schedule have in common: when they start, and the delay within which the run starts.
    /// </summary>
    public abstract class RuleTriggerBase
    {
        public Guid TriggerUID { get; set; }

        public RuleTriggerEnum.StartTimeMode StartMode { get; set; }

        public RuleTriggerEnum.StopTimeMode StopMode { get; set; }

        public DateTime StartDate { get; set; }

        [XmlIgnore]
        public TimeSpan StartTime { get; set; }

        /// <summary>
        /// <see cref="StartTime"/> as it is stored in the XML.
        /// </summary>
        [XmlElement("StartTime")]
        public string StartTimeText
        {
            get { return StartTime.ToString(); }
            set { StartTime = TimeSpan.Parse(value); }
        }

        public int StartDelayHours { get; set; }

        public int StartDelayMinutes { get; set; }
    }
}
