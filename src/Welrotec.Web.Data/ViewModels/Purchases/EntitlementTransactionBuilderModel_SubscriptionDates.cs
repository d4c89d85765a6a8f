/*
 * Collects a subscription purchase's dates in three nullable pairs (editable, from the purchase,
 * read-only), next to the recommended contracts and the choices of date source and contract.
 */
using System;
using System.Collections.Generic;

namespace Welrotec.Web.Data.ViewModels.Purchases
{
    /// <summary>
    /// Part of EntitlementTransactionBuilderModel: the dates of a subscription purchase and where they come from.
    /// </summary>
    public class EntitlementTransactionBuilderModel_SubscriptionDates
    {
        /// <summary>
        /// Starts with an empty contract list, so enumerating it before contracts are set yields
        /// nothing instead of throwing.
        /// </summary>
        public EntitlementTransactionBuilderModel_SubscriptionDates()
        {
            RecommendedSubscriptionContracts = new List<MaintenanceContractModel>();
        }

        public IEnumerable<MaintenanceContractModel> RecommendedSubscriptionContracts { get; set; }

        /// <summary>
        /// Defaults to 0, which is none of Purchase (1), Contract (2) or Custom (3), until it is
        /// set.
        /// </summary>
        public SubscriptionDatesFromOption SubscriptionDatesFrom { get; set; }

        public DateTime? EffectiveDate { get; set; }

        public DateTime? ExpiryDate { get; set; }

        public DateTime? PurchaseEffectiveDate { get; set; }

        public DateTime? PurchaseExpiryDate { get; set; }

        /// <summary>
        /// Likewise defaults to 0, which is neither Recommended (1) nor Selected (2).
        /// </summary>
        public SubscriptionContractSelectOption SubscriptionContractSelectOptions { get; set; }

        /// <summary>
        /// Nullable: stays null until a contract ID is set.
        /// </summary>
        public int? ContractId { get; set; }

        public DateTime? ReadOnlyEffectiveDate { get; set; }

        public DateTime? ReadOnlyExpiryDate { get; set; }

        public bool IncludesMaintenance { get; set; }
    }
}
