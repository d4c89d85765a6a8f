using System;
using System.ComponentModel.DataAnnotations;

namespace Welrotec.Web.Data.ViewModels.Purchases
{
    /// <summary>
    /// A contract recommended for the maintenance or subscription of purchases being processed.
    /// </summary>
    public class MaintenanceContractModel
    {
        [Key]
        public int ContractID { get; set; }

        public string ContractNo { get; set; }

        public string ContractName { get; set; }

        public DateTime? EndDate { get; set; }

        public string ContractPurchaseProgramCode { get; set; }

        public bool MatchesSkuPurchaseProgram { get; set; }
    }
}
