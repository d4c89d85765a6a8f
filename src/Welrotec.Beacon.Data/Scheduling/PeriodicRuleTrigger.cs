namespace Welrotec.Beacon.Data.Scheduling
{
    /// <summary>
    /// A trigger on an event rather than a date: log on, shut down, idle, network connection.
    /// </summary>
    public class PeriodicRuleTrigger : RuleTriggerBase
    {
        /// <summary>
        /// The events that start a run.
        /// </summary>
        public enum TriggeringBehaviourTypes
        {
            OnIdle,

            Logon,

            OnShutdown,

            OnNetworkConnect
        }

        public TriggeringBehaviourTypes TriggeringBehaviour { get; set; }
    }
}
