using System;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// The state of the operator's Oracle LMS audit evidence archive.
    /// </summary>
    public class OracleLmsStatusModel
    {
        /// <summary>
        /// When the archive was last generated, in the operator's time zone; null where never.
        /// </summary>
        public DateTime? LastCompleted { get; set; }

        /// <summary>
        /// Whether a generation is waiting or running.
        /// </summary>
        public bool HasPendingReport { get; set; }

        public bool IsUnscopedUser { get; set; }
    }
}
