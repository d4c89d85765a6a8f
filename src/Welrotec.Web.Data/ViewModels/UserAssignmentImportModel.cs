using System;
using System.Collections.Generic;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// The user assignment imports on the data inputs page.
    /// </summary>
    public class UserAssignmentImportModel
    {
        public UserAssignmentImportSummaryModel MostRecentImport { get; set; }
    }
}
