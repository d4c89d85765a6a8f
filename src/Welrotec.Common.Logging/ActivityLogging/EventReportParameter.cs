namespace Welrotec.Common.Logging.ActivityLogging
{
    /// <summary>
    /// A parameter reported with an activity log event: its kind and value.
    /// </summary>
    public class EventReportParameter
    {
        public int EventParameterTypeID { get; set; }

        public string Value { get; set; }
    }
}
