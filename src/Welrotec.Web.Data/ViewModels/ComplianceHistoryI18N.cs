using System;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A row of an object's history, in the operator's language.
    /// </summary>
    public class ComplianceHistoryI18N
    {
        public int ComplianceHistoryID { get; set; }

        public DateTime HistoryDate { get; set; }

        public string OperatorLogin { get; set; }

        public string Action { get; set; }

        public string PropertyName { get; set; }

        public string OldValue { get; set; }

        public string NewValue { get; set; }
    }
}
