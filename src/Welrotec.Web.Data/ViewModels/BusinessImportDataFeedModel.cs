using System;
using System.Collections.Generic;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A business import as the data inputs list shows it.
    /// </summary>
    public class BusinessImportDataFeedModel
    {
        public int? LastCompletedTaskID { get; set; }

        public IEnumerable<BusinessImportObjectResult> LastCompletedResultSummary { get; set; }
    }
}
