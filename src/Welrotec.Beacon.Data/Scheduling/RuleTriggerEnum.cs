namespace Welrotec.Beacon.Data.Scheduling
{
    /// <summary>
    /// The modes of a trigger's start and stop.
    /// </summary>
    public class RuleTriggerEnum
    {
        /// <summary>
        /// How the start of a trigger is given.
        /// </summary>
        public enum StartTimeMode
        {
            AtDateAndTime,

            AtTime,

            TimeOfDay
        }

        /// <summary>
        /// How the run that a trigger starts is stopped.
        /// </summary>
        public enum StopTimeMode
        {
            NoStop
        }
    }
}
