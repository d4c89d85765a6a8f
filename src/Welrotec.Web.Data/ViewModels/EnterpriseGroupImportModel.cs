using System;
using System.Collections.Generic;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// The enterprise group imports on the data inputs page.
    /// </summary>
    public class EnterpriseGroupImportModel
    {
        public EnterpriseGroupImportSummaryModel MostRecentImport { get; set; }
    }
}
