using System;
using System.Collections.Generic;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// The process import tasks scheduled on inventory beacons.
    /// </summary>
    public class ProcessImportsStatusModel
    {
        public DateTime? LastStarted { get; set; }

        public DateTime? LastCompleted { get; set; }

        public bool HasPendingProcessImports { get; set; }
    }
}
