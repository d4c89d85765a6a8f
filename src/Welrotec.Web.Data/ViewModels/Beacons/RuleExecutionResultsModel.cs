namespace Welrotec.Web.Data.ViewModels.Beacons
{
    /// <summary>
    /// The result of one step of a beacon rule's run.
    /// </summary>
    public class RuleExecutionResultsModel
    {
        public int TaskExecutionStatusID { get; set; }

        public int TaskStepID { get; set; }

        public string TaskStepName { get; set; }

        public int Succeeded { get; set; }

        public int Failed { get; set; }
    }
}
