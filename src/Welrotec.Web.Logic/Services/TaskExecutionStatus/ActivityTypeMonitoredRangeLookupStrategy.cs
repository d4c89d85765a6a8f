/*
 * Lists the monitored activity types that a task-execution filter can offer. It reads every
 * ActivityTypeMonitored entry from the static lookup and keeps only the ones the task execution
 * status service reports as supported.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;

namespace Welrotec.Web.Logic.Services.TaskExecutionStatus
{
    public class ActivityTypeMonitoredRangeLookupStrategy : ICustomValueRangeLookupStrategy
    {
        private IStaticValueRangeLookupStrategy m_StaticLookup;

        public ActivityTypeMonitoredRangeLookupStrategy(IStaticValueRangeLookupStrategy staticLookup)
             : base()
        {
            Ensure.ArgumentNotNull("staticLookup", staticLookup);
            m_StaticLookup = staticLookup;
        }

        public bool SupportsContextFreeLookup { get { return false; } }

        public IList<KeyValuePair<object, string>> Lookup()
        {
            // The null arguments pass no further criteria to the static lookup.
            IList<KeyValuePair<object, string>> m_activityType = m_StaticLookup.Lookup(typeof(ActivityTypeMonitored),
                                                                                        null,
                                                                                        null);
            
            // Each key is cast to int, so the static lookup must return integer keys for this
            // type. Entries the support check rejects are dropped, and the rest keep their order.
            List<KeyValuePair<object, string>> lookupItems = m_activityType.Where(m => (TaskExecutionStatusService.IsTaskTypeSupported((int)m.Key))).ToList();
           

            return lookupItems;
        }

        
        public IList<KeyValuePair<object, string>> Lookup(ModelMetadata metadata)
        {
            return Lookup();
        }
    }
}
