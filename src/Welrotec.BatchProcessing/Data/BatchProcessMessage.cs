using System;
using System.Collections.Generic;

namespace Welrotec.BatchProcessing.Data
{
    /// <summary>
    /// A message that asks the batch process engine to run a process: its task, who asked, and the
    /// process's further fields by name.
    /// </summary>
    public class BatchProcessMessage
    {
        private readonly Dictionary<string, string> m_Fields = new Dictionary<string, string>();

        public Guid TaskID { get; set; }

        public int TaskTypeID { get; set; }

        public string TenantUID { get; set; }

        public string OperatorLogin { get; set; }

        public DateTime SubmitTime { get; set; }

        /// <summary>
        /// A further field of the message; null where it has not been set.
        /// </summary>
        public string this[string name]
        {
            get
            {
                string value;
                return m_Fields.TryGetValue(name, out value) ? value : null;
            }
            set
            {
                m_Fields[name] = value;
            }
        }
    }
}
