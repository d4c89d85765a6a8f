namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// The states of a task's execution (EventTypeStatusID).
    /// </summary>
    public enum EventTypeStatus
    {
        None = 0,
        Queued = 1,
        Started = 2,
        Succeeded = 3,
        Warning = 4,
        Failed = 5,
        Completed = 6,
        CancelRequested = 7,
        PendingWakeup = 8,
        UnknownWakeup = 9,
        Unknown = 10
    }
}
