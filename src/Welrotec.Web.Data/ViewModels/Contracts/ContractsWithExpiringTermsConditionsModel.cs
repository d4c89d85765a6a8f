using System;

namespace Welrotec.Web.Data.ViewModels.Contracts
{
    /// <summary>
    /// A contract with a term or condition that ends within the period asked for.
    /// </summary>
    public class ContractsWithExpiringTermsConditionsModel
    {
        public int ContractID { get; set; }

        public string ContractNo { get; set; }

        public string ContractName { get; set; }

        public string TermsConditionDescription { get; set; }

        /// <summary>
        /// Nullable as read; a row without an end date carries null.
        /// </summary>
        public DateTime? EndDate { get; set; }
    }
}
