using System;
using System.Collections.Generic;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// The data inputs page: the latest imports of purchase orders, enterprise groups and user assignments.
    /// </summary>
    public class DataInputsModel
    {
        public PurchaseOrderImportModel PurchaseOrderImport { get; set; }

        public EnterpriseGroupImportModel EnterpriseGroupImport { get; set; }

        public UserAssignmentImportModel UserAssignmentImport { get; set; }
    }
}
