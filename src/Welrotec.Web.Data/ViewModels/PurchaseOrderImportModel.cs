using System;
using System.Collections.Generic;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// The purchase order imports on the data inputs page.
    /// </summary>
    public class PurchaseOrderImportModel
    {
        public PurchaseOrderImportSummaryModel MostRecentImport { get; set; }

        public PurchaseOrderImportSummaryModel MostRecentIBMImport { get; set; }
    }
}
