namespace Welrotec.Common.Logging.ActivityLogging
{
    /// <summary>
    /// A parameter of an event written to the activity log: its type and value.
    /// </summary>
    public class EventReportParameter
    {
        public int EventParameterTypeID { get; set; }

        public string Value { get; set; }
    }
}
