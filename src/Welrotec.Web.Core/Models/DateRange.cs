using System;

namespace Welrotec.Web.Core.Models
{
    /// <summary>
    /// A period chosen by the operator: a named option (such as "Custom") and its dates.
    /// </summary>
    public class DateRange
    {
        public string Option { get; set; }

        public DateTime? From { get; set; }

        public DateTime? To { get; set; }

        /// <summary>
        /// The dates of the range, each in the given format, joined by " - ".
        /// </summary>
        public string ToString(string format)
        {
            var from = From.HasValue ? From.Value.ToString(format) : string.Empty;
            var to = To.HasValue ? To.Value.ToString(format) : string.Empty;
            return from + " - " + to;
        }

        public override string ToString()
        {
            return ToString((string)null);
        }
    }
}
