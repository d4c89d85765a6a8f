/*
 * Holds an operator's preference edits: currency, time zone and language as key-and-text pairs,
 * how long tasks are tracked, the chosen task type IDs, and a dictionary of task types keyed by
 * int.
 */
using System.Collections.Generic;
using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Data.ViewModels
{
    public class MyPreferencesEditModel
    {
        public StringWithKey<int> Currencies { get; set; }

        public StringWithKey<int> TimeZone { get; set; }

        public StringWithKey<string> Languages { get; set; }

        public DaysToTrackTasks NoDaysToTrackTasks { get; set; }

        public IEnumerable<int> SelectedTaskTypes { get; set; }

        public Dictionary<int, string> TaskTypes { get; set; }
    }
}
