namespace Welrotec.BatchProcessing.Data
{
    /// <summary>
    /// The states of a batch process execution (BatchProcessStatusID).
    /// </summary>
    public enum BatchProcessStatus
    {
        Queued = 1,
        Running = 2,
        Completed = 3,
        Failed = 4
    }
}
