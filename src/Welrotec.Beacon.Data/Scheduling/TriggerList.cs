using System.Collections.Generic;

namespace Welrotec.Beacon.Data.Scheduling
{
    /// <summary>
    /// The triggers of one kind in a schedule.
    /// </summary>
    public class TriggerList<T> : List<T> where T : RuleTriggerBase
    {
    }
}
