namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// One value that a report column can take, for its drop-down.
    /// </summary>
    public class ReportColumnValues
    {
        public object ID { get; set; }

        public string ResourceName { get; set; }

        public string DefaultName { get; set; }
    }
}
