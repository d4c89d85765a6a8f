/*
 * Declares a bit-flag engine state enum and a service that reports engine state, queries task
 * history and returns a task log file as bytes. History comes back as IQueryable, so callers can
 * add further query operators before it is executed.
 */
using Welrotec.Beacon.Data;
using Welrotec.Web.Data.ViewModels;
using GalveTix.Compliance.Database.Impl.API;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Welrotec.Web.Logic.Services.TaskExecutionStatus
{
    /// <summary>
    /// Each member is a distinct bit, so states combine with the | operator; for example InProgress
    /// | Failed is 0x0002 + 0x0008 = 0x000A. None (0) means that no bit is set.
    /// </summary>
    [Flags]
    public enum TaskExecutionEngineState
    {
        None = 0x0000,
        Idle = 0x0001,
        InProgress = 0x0002,
        Completed = 0x0004,
        Failed = 0x0008,
        Error = 0x0010
    }

    public interface ITaskExecutionStatusService : ILogicService
    {
        TaskExecutionEngineStateModel GetTaskExecutionEngineState();

        IQueryable<TaskExecutionStatusModel> GetTasksExecutionHistory(string taskName = null, IEnumerable<Guid> beaconUIDs = null);

        byte[] GetTaskLogFile(bool isTask, int taskStepID);

        /// <summary>
        /// Overload keyed by an int activity type ID with an optional predicate expression, whereas
        /// the overload above takes an optional task name and beacon UIDs.
        /// </summary>
        IQueryable<TaskExecutionStatusModel> GetTasksExecutionHistory(int taskActivityTypeId, Expression<Func<TaskExecutionStatusModel, bool>> taskFilter = null);

        bool HasTaskSettings();
    }
}
