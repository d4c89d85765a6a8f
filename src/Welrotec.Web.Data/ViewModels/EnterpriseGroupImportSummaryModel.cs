/*
 * Records one enterprise group import: when it started and ended, which operator ran it, from
 * which file, whether it finished and succeeded, and any error text.
 */
using System;
using System.Collections.Generic;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// The latest enterprise group import.
    /// </summary>
    public class EnterpriseGroupImportSummaryModel
    {
        public DateTime ImportStartTime { get; set; }

        public DateTime ImportEndTime { get; set; }

        public string ImportError { get; set; }

        public bool ImportSucceeded { get; set; }

        public bool ImportFinished { get; set; }

        public string OperatorLogin { get; set; }

        public string FileName { get; set; }
    }
}
