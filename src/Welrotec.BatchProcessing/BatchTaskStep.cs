namespace Welrotec.BatchProcessing
{
    /// <summary>
    /// The steps of batch tasks (TaskStepID).
    /// </summary>
    public enum BatchTaskStep
    {
        PurchasesProcessingAutoAccept = 37
    }
}
