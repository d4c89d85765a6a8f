/*
 * Declares the Management module contract: parameterless getters that each return one dashboard
 * widget model or summary, plus operations that edit the current operator's dashboard and its
 * templates. Widget ids and template ids are plain ints.
 */
using System.Collections.Generic;
using Welrotec.Web.Data.ViewModels;

namespace Welrotec.Web.Logic.Services.Management
{
    /// <summary>
    /// Prescribes the API contracts for the business service methods used in Management module.
    /// </summary>
    public interface IManagementService : ILogicService
    {
        LicenseComplianceWidgetModel GetLicenseCompliance();
        LicenseOptimisationWidgetModel GetLicenseOptimisation();
        UnresolvedPurchasesWidgetModel GetUnresolvedPurchases();
        ComputersWidgetModel GetComputers();
        UnassignedInventoryWidgetModel GetUnassignedInventory();
        InventoryIssuesWidgetModel GetInventoryIssues();
        PublisherProductsInBreachWidgetModel GetPublisherProductsInBreach();
        LicenseCoverageWidgetModel GetLicenseCoverage();
        ContractExpire GetContractExpire();
        ContractRenewals GetContractRenewals();
        ContractReviews GetContractReviews();
        UnauthorizedInstallations GetUnauthorizedInstallationCount();
        AssetsAwaitingInventory GetAssetsAwaitingInventoryCount();
        PlannedPaymentsWidgetModel GetPlannedPayments();
        PaymentOptimizationWidgetModel GetPaymentOptimization();
        PaymentsDueWidgetModel GetPaymentsDue();
        /// <summary>
        /// Returns a DashboardModel rather than a widget model.
        /// </summary>
        DashboardModel GetDashboardInfo();
        /// <summary>
        /// This method and DeleteComplianceOperatorWidgets both take arrays of widget ids, so
        /// several widgets can be added or removed in one call.
        /// </summary>
        void AddComplianceOperatorWidgets(int[] complianceOperatorDashboardWidgetIDs);
        void DeleteComplianceOperatorWidgets(int[] complianceOperatorDashboardWidgetIDs);
        void ReplaceCurrentDashboardFromTemplate(int dashboardTemplateID);
        /// <summary>
        /// The widget ids and their display order are passed together as a Dictionary&lt;int,
        /// int&gt;.
        /// </summary>
        void SaveDashboard(Dictionary<int, int> complianceOperatorDashboardWidgetIDsByDisplayOrder);
        /// <summary>
        /// Names the new template only by a string and returns nothing, so a caller that needs the
        /// new template's id must get it some other way.
        /// </summary>
        void CreateDashboardTemplateFromCurrentOperatorDashboard(string templateName);
        void DeleteDashboardTemplate(int dashboardTemplateID);
        void UpdateDashboardTemplateFromCurrentOperatorDashboard(int dashboardTemplateID);
    }
}
