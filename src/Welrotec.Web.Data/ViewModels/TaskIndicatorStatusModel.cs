/*
 * Carries an operator's ID, a start date and an event type status ID for a task indicator.
 */
using System;

namespace Welrotec.Web.Data.ViewModels
{
    public class TaskIndicatorStatusModel
    {
        public int ComplianceOperatorID { get; set; }

        public DateTime DateStarted { get; set; }

        public int EventTypeStatusID { get; set; }
    }
}
