using System;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A contract, as the list of contracts shows it.
    /// </summary>
    public class ContractListModel
    {
        public int ContractID { get; set; }

        public string ContractNo { get; set; }

        public string ContractName { get; set; }

        public string ContractType { get; set; }

        public string VendorName { get; set; }

        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        /// <summary>
        /// The days from today to the contract's end (negative once it has ended).
        /// </summary>
        public int? ContractExpiryThreshold { get; set; }

        /// <summary>
        /// The days from today to the contract's renewal date.
        /// </summary>
        public int? ContractRenewalThreshold { get; set; }

        /// <summary>
        /// The days from today to the contract's review (pre-expiry) date.
        /// </summary>
        public int? ContractReviewThreshold { get; set; }
    }
}
