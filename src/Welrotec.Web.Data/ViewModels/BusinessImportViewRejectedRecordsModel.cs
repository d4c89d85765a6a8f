using System;
using System.Collections.Generic;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// The heading of a business import run's rejected records.
    /// </summary>
    public class BusinessImportViewRejectedRecordsModel
    {
        public string BusinessImportName { get; set; }

        public DateTime LastRunDate { get; set; }

        public string BeaconName { get; set; }
    }
}
