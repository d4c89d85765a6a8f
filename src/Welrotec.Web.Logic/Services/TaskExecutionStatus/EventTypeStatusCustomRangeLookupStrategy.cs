using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using GalveTix.Compliance.Database.API;
using Welrotec.Web.Data.ViewModels;

namespace Welrotec.Web.Logic.Services.TaskExecutionStatus
{
    public class EventTypeStatusCustomRangeLookupStrategy : ICustomValueRangeLookupStrategy
    {
        /// <summary>
        /// This set contains the list of statuses that we would like to exclude from the Task Interval Page.
        /// EventTypeStatus has appeared in many pages (like device and users) and because of the poor design of resources and their lookups, we have decided to remove
        /// the unnecessary status and create a new lookup (EventTypeStatusCustomRangeLookupStrategy) which contains the supported status.
        /// </summary>
        private static readonly HashSet<int> _excludedStatusKeys = new HashSet<int>()
            {
                (int)EventTypeStatus.CancelRequested,
                (int)EventTypeStatus.None,
                (int)EventTypeStatus.PendingWakeup,
                (int)EventTypeStatus.Unknown,
                (int)EventTypeStatus.UnknownWakeup
            };

        private IStaticValueRangeLookupStrategy m_StaticLookup;

        public EventTypeStatusCustomRangeLookupStrategy(IStaticValueRangeLookupStrategy staticLookup)
             : base()
        {
            Ensure.ArgumentNotNull("staticLookup", staticLookup);
            m_StaticLookup = staticLookup;
        }

        /// <summary>
        /// Callers must use the Lookup overloads shown here, with no context-free path.
        /// </summary>
        public bool SupportsContextFreeLookup { get { return false; } }

        public IList<KeyValuePair<object, string>> Lookup()
        {
            // Both filter arguments are null, so every EventTypeStatus entry is fetched before the
            // exclusions are removed.
            IList<KeyValuePair<object, string>> eventTypeStatus = m_StaticLookup.Lookup(typeof(EventTypeStatus),
                                                                                        null,
                                                                                        null);


            // Each key must unbox to int, or the cast throws InvalidCastException.
            return eventTypeStatus
                    .Where(t => !_excludedStatusKeys.Contains((int)t.Key))
                    .ToList();
        }


        /// <summary>
        /// The metadata is ignored, so both overloads return the same filtered list.
        /// </summary>
        public IList<KeyValuePair<object, string>> Lookup(ModelMetadata metadata)
        {
            return Lookup();
        }
    }
}
