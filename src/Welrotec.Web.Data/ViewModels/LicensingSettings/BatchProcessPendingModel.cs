namespace Welrotec.Web.Data.ViewModels.LicensingSettings
{
    /// <summary>
    /// A batch process execution that waits to run.
    /// </summary>
    public class BatchProcessPendingModel
    {
        public int BatchProcessExecutionID { get; set; }

        public int BatchProcessTypeID { get; set; }
    }
}
