using System.Collections.Generic;
using GalveTix.Compliance.Database.API;
using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Data.ViewModels.Purchases
{
    /// <summary>
    /// The purchases being processed into a licence, with the licences recommended to take them and the maintenance
    /// and subscription dates to set.
    /// </summary>
    public class EntitlementTransactionBuilderModel
    {
        /// <summary>
        /// Where the licence that takes the entitlements comes from.
        /// </summary>
        public enum PredefinedDestLicenseSelectOptions
        {
            Recommended = 1,
            Selected = 2,
            CreateNew = 3
        }

        /// <summary>
        /// Where the licence that an upgrade takes the entitlements from comes from.
        /// </summary>
        public enum PredefinedSourceLicenseSelectOptions
        {
            Recommended = 1,
            Selected = 2
        }

        public EntitlementTransactionBuilderModel()
        {
            PurchaseOrderDetailIDs = new List<int>();
            Purchases = new List<LinkingPurchaseListModel>();
            SKUs = new StringWithKey<int>(0, string.Empty);
            ToCandidateLicenses = new List<CandidateLicenseListModel>();
            UpgradingFromCandidateLicenses = new List<CandidateLicenseListModel>();
            Maintenance = new EntitlementTransactionBuilderModel_Maintenance();
            SubscriptionDates = new EntitlementTransactionBuilderModel_SubscriptionDates();
            skuLicenseFailoverMessages = new Dictionary<int, SkuLicenseFailoverMessage>();
        }

        public EntitlementTransactionBuilderModel_Maintenance Maintenance { get; set; }

        public EntitlementTransactionBuilderModel_SubscriptionDates SubscriptionDates { get; set; }

        /// <summary>
        /// The messages about the licence type that a licence made from a SKU fails over to, by SKU.
        /// </summary>
        public Dictionary<int, SkuLicenseFailoverMessage> skuLicenseFailoverMessages { get; set; }

        /// <summary>
        /// Whether the purchases are subscriptions: of a subscription SKU, or without a SKU of the subscription type.
        /// </summary>
        public bool IsPurchaseSubscription()
        {
            return HasSku ? SoftwareSkuType == GalveTix.Compliance.Database.API.SoftwareSkuType.Subscription : PurchaseTypeID == PurchaseOrderDetailType.Subscription;
        }

        /// <summary>
        /// Whether the purchases buy maintenance only: of a maintenance SKU, or without a SKU of the maintenance type.
        /// </summary>
        public bool IsPurchaseMaintenanceOnly()
        {
            return HasSku ? SoftwareSkuType == GalveTix.Compliance.Database.API.SoftwareSkuType.MaintenanceOrServiceAgreement : PurchaseTypeID == PurchaseOrderDetailType.MaintenanceStandalone;
        }

        public int PurchaseCount { get; set; }

        public int PurchaseTypeID { get; set; }

        public List<int> PurchaseOrderDetailIDs { get; set; }

        public List<LinkingPurchaseListModel> Purchases { get; set; }

        public string PurchaseDescription { get; set; }

        public int AvailableEntitlements { get; set; }

        public int Adjustment { get; set; }

        public StringWithKey<int> SKUs { get; set; }

        public bool HasSku { get; set; }

        public int SoftwareSkuType { get; set; }

        public IEnumerable<CandidateLicenseListModel> ToCandidateLicenses { get; set; }

        public PredefinedDestLicenseSelectOptions DestLicenseSelectOptions { get; set; }

        public IEnumerable<CandidateLicenseListModel> UpgradingFromCandidateLicenses { get; set; }

        public PredefinedSourceLicenseSelectOptions SourceLicenseSelectOptions { get; set; }

        public int? LicensesToId { get; set; }

        public int? LicensesFromId { get; set; }

        public int? ContractId { get; set; }
    }
}
