/*
 * A timeout exception that records the time limit that was exceeded and the name of the report.
 */
using System;

namespace Welrotec.Web.Logic.Exceptions
{
    public class ReportTimeoutException : TimeoutException
    {
        public ReportTimeoutException(TimeSpan timeout, string reportName, Exception innerEx)
            : base(InternalTimeoutMessage(timeout), innerEx)
        {
            this.Timeout = timeout;
            this.ReportName = reportName;
        }

        public TimeSpan Timeout { get; private set; }

        public string ReportName { get; internal set; }

        public static string InternalTimeoutMessage(TimeSpan timeout)
        {
            // The message uses TotalSeconds, so a 90-second limit reads "of 90s" and a fractional
            // limit keeps its decimals.
            return string.Format("The Timeout period for generating the report of {0}s was exceeded", timeout.TotalSeconds);
        }
    }
}
