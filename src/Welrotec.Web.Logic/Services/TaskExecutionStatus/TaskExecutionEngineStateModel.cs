/*
 * Holds an engine state together with four counts: in-progress, completed, failed and errors, all
 * as plain settable properties.
 */
namespace Welrotec.Web.Logic.Services.TaskExecutionStatus
{
    public class TaskExecutionEngineStateModel
    {
        public int InProgressCount{ get; set; }

        public int CompletedCount { get; set; }

        public int FailedCount { get; set; }

        public int ErrorsCount { get; set; }

        public TaskExecutionEngineState State { get; set; }
    }
}
