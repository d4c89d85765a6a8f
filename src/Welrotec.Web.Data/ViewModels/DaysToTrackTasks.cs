namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// For how many days the task status shows an operator's tasks.
    /// </summary>
    public enum DaysToTrackTasks
    {
        ThirtyDays = 30
    }
}
