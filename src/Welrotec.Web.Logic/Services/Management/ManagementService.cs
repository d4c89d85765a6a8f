/*
 * Supplies the management dashboard: widget data, each operator's widget layout, and shared
 * dashboard templates. Each gadget getter reads inside DoGadgetRead, calls a stored procedure or a
 * query, and returns one widget model, cached per instance for the seconds in its Cache attribute.
 * GetDashboardInfo builds the page model from three helpers: the operator's visible widgets, the
 * widget and template dropdown lists, and the operator's template and version state. Widgets are
 * shown only when the current user may use the "action" named in the widget's JSON config. Layout
 * edits rewrite the current operator's ComplianceOperatorDashboardWidget rows and set IsModified,
 * while template operations copy rows between operator and template, clear IsModified and record a
 * version.
 */
using DevExpress.Data.Filtering;
using DevExpress.Xpo.DB;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Caching;
using Welrotec.Web.Core.Display;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Logic.Services.SystemSettings;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.API;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Web;

namespace Welrotec.Web.Logic.Services.Management {

    /// <summary>
    /// Management Service provides all methods related to management.
    /// </summary>
    public class ManagementService : LogicServiceBase<IManagementService>, IManagementService {

        /// <summary>
        /// The default license optimisation threshold
        /// </summary>
        private const int c_LicenseOptimisationThreshold = 5;

        /// <summary>
        /// One hour in seconds
        /// </summary>
        private const int c_OneHour = 60*60;

        /// <summary>
        /// Five minutes (300 seconds), the cache lifetime of the gadgets whose counts change most
        /// often.
        /// </summary>
        private const int c_DashboardCacheExpiry = 60 * 5;
        private const int c_DashboardCacheLicensesExpiry = c_OneHour;
        private const int c_DashboardCacheContractsExpiry = c_OneHour;
        /// <summary>
        /// Twelve hours (43,200 seconds), used by the planned-payment, payment-optimisation and
        /// payments-due gadgets.
        /// </summary>
        private const int c_DashboardCachePaymentsExpiry = c_OneHour * 12;

        /// <summary>
        /// Passed as cachedName by all three contract gadget getters, so they share this one cache
        /// name instead of each using its own.
        /// </summary>
        private const string c_DashboardCacheContracts = "DashboardCacheContracts" ;

        /// <summary>
        /// Sent to Gadget_GetPublishersInBreach as its only parameter, and also the minimum list
        /// length that GetPublisherProductsInBreach pads to.
        /// </summary>
        private const int c_PublishersInBreachTopCount = 5;

        /// <summary>
        /// Day window for the three contract gadgets: a contract is counted when its threshold lies
        /// between 0 and this value inclusive. It is also returned in each model's Days.
        /// </summary>
        private const int c_ContractsDefaultDays = 30;

        /// <summary>
        /// Month count passed to Gadget_GetNewComputers and echoed back in
        /// ComputersWidgetModel.Months.
        /// </summary>
        private const int c_MissingDeviceDefaultMonths = 60;

        private Welrotec.Web.Logic.Services.SystemSettings.ISystemSettingsService m_SettingsService;

        /// <summary>
        /// Initializes a new instance of the <see cref="ManagementService"/> class.
        /// </summary>
        /// <param name="databaseLayer">The database layer</param>
        /// <param name="settingsService">The settings service</param>
        public ManagementService(IComplianceDatabaseLayer databaseLayer,
                                 Welrotec.Web.Logic.Services.SystemSettings.ISystemSettingsService settingsService)
            : base(databaseLayer)
        {
            // The settings service is checked before it is stored, so a null dependency fails at
            // construction and not on first use.
            Ensure.ArgumentNotNull("settingsService", settingsService);

            m_SettingsService = settingsService;
        }

        /// <summary>
        /// Gets the license compliance.
        /// </summary>
        [Cache(CacheScope.Instance, c_OneHour)]
        public LicenseComplianceWidgetModel GetLicenseCompliance()
        {
            // The read runs inside the disposable returned by DoGadgetRead, which is released when
            // the getter returns. Single() throws unless the procedure returns exactly one row.
            using (DoGadgetRead())
            {
                return Session.GetObjectsFromSproc<LicenseComplianceWidgetModel>("dbo.Gadget_GetLicenseCompliance")
                      .Single();
            }
        }

        /// <summary>
        /// Gets the license optimisation.
        /// </summary>
        [Cache(CacheScope.Instance, c_OneHour)]
        public LicenseOptimisationWidgetModel GetLicenseOptimisation()
        {
            using (DoGadgetRead())
            {
                // The threshold is the procedure's only argument. It is copied onto the result so
                // the widget shows the same threshold the counts were computed with.
                var result = Session.GetObjectsFromSproc<LicenseOptimisationWidgetModel>("dbo.Gadget_GetLicenseOptimization", new OperandValue[] { c_LicenseOptimisationThreshold }).Single();
                result.LicenseOptimisationThreshold = c_LicenseOptimisationThreshold;
                return result;
            }
        }

        /// <summary>
        /// Gets the unresolved purchases.
        /// </summary>
        [Cache(CacheScope.Instance, c_DashboardCacheExpiry)]
        public UnresolvedPurchasesWidgetModel GetUnresolvedPurchases()
        {
            using (DoGadgetRead())
            {
                // Single() requires exactly one summary row. Zero rows or several rows raise an
                // exception instead of returning an empty model.
                return Session.GetObjectsFromSproc<UnresolvedPurchasesWidgetModel>("dbo.Gadget_GetUnresolvedPurchases").Single();
            }
        }

        /// <summary>
        /// Gets the active computer counts information.
        /// </summary>
        [Cache(CacheScope.Instance, c_DashboardCacheExpiry)]
        public ComputersWidgetModel GetComputers()
        {
            using (DoGadgetRead())
            {
                // The month window goes in as the procedure argument and is stored back on the
                // result, so the widget can label the period it covers.
                var result = Session.GetObjectsFromSproc<ComputersWidgetModel>("dbo.Gadget_GetNewComputers", new OperandValue[] { c_MissingDeviceDefaultMonths }).Single();
                result.Months = c_MissingDeviceDefaultMonths;
                return result;
            }
        }

        /// <summary>
        /// Gets the unassigned inventory.
        /// </summary>
        [Cache(CacheScope.Instance, c_DashboardCacheExpiry)]
        public UnassignedInventoryWidgetModel GetUnassignedInventory()
        {
            using (DoGadgetRead())
            {
                // Same single-row contract as the other summary gadgets: the procedure must return
                // exactly one row.
                return Session.GetObjectsFromSproc<UnassignedInventoryWidgetModel>("dbo.Gadget_GetUnassignedInventory").Single();
            }
        }

        /// <summary>
        /// Gets the inventory issues.
        /// </summary>
        [Cache(CacheScope.Instance, c_DashboardCacheExpiry)]
        public InventoryIssuesWidgetModel GetInventoryIssues()
        {
            using (DoGadgetRead())
            {
                // Single() throws if the procedure returns no row or more than one.
                return Session.GetObjectsFromSproc<InventoryIssuesWidgetModel>("dbo.Gadget_GetInventoryIssues").Single();
            }
        }

        /// <summary>
        /// Gets the publisher products in breach.
        /// </summary>
        [Cache(CacheScope.Instance, c_DashboardCacheExpiry)]
        public PublisherProductsInBreachWidgetModel GetPublisherProductsInBreach()
        {
            using (DoGadgetRead())
            {
                var model = new PublisherProductsInBreachWidgetModel();
                // The top count is passed to the procedure. The returned rows are copied into a
                // list so placeholder entries can be added to it.
                var breachesList = Session.GetObjectsFromSproc<PublisherProductInBreach>("dbo.Gadget_GetPublishersInBreach", new OperandValue[] { c_PublishersInBreachTopCount }).ToList();
                // Pads short results with blank entries so the widget always gets at least five.
                // For example, with 3 real rows, Range(0, 2) adds two entries with PublisherId 0
                // and 1 and an empty name. A longer result is not trimmed.
                if (breachesList.Count < c_PublishersInBreachTopCount) {
                    breachesList.AddRange(Enumerable.Range(0, c_PublishersInBreachTopCount - breachesList.Count).Select(i => new PublisherProductInBreach { PublisherId = i, PublisherName = "" }));
                }
                var result = new PublisherProductsInBreachWidgetModel { Breaches = breachesList };
                return result;
            }
        }

        /// <summary>
        /// Gets the planned payments.
        /// </summary>
        [Cache(CacheScope.Instance, c_DashboardCachePaymentsExpiry)]
        public PlannedPaymentsWidgetModel GetPlannedPayments()
        {
            using (DoGadgetRead())
            {
                var model = new PlannedPaymentsWidgetModel();

                // Every row the procedure returns becomes one entry. No rows gives an empty list,
                // not null.
                var plannedPayments = Session.GetObjectsFromSproc<PlannedPayments>("dbo.Gadget_PlannedPayments").ToList();

                var result = new PlannedPaymentsWidgetModel { PlannedPayments = plannedPayments };

                return result;
            }
        }

        /// <summary>
        /// Gets the payment optimization.
        /// </summary>
        [Cache(CacheScope.Instance, c_DashboardCachePaymentsExpiry)]
        public PaymentOptimizationWidgetModel GetPaymentOptimization()
        {
            using (DoGadgetRead())
            {
                var model = new PaymentOptimizationWidgetModel();

                // All rows are kept in procedure order. An empty result yields an empty
                // PaymentOptimization list.
                var paymentOptimization = Session.GetObjectsFromSproc<PaymentOptimization>("dbo.Gadget_PaymentOptimization").ToList();

                var result = new PaymentOptimizationWidgetModel { PaymentOptimization = paymentOptimization };

                return result;
            }
        }

        /// <summary>
        /// Gets the license coverage.
        /// </summary>
        [Cache(CacheScope.Instance, c_OneHour)]
        public LicenseCoverageWidgetModel GetLicenseCoverage()
        {
            using (DoGadgetRead())
            {
                // Reads the raw result instead of mapping to a type, because each row is turned
                // into a labelled LicenseCoverage below.
                var series = Session.ExecuteProcedure("dbo.Gadget_GetLicenseCoverage");
                // Only the first result set is used. Row 0 is named "Licensed" and every later row
                // "Unlicensed", each taking its first column as the count. For example, rows [120]
                // and [30] give Licensed 120 and Unlicensed 30. The (int) unboxing cast throws if
                // that column is not a boxed Int32.
                return new LicenseCoverageWidgetModel
                {
                    Coverage = series.ResultSet[0].Rows.Select((row, i) => new LicenseCoverage { Name = i == 0 ? "Licensed" : "Unlicensed", Count = (int)row.Values[0] }).ToList()
                };
            }
        }

        /// <summary>
        /// Gets the payments due.
        /// </summary>
        [Cache(CacheScope.Instance, c_DashboardCachePaymentsExpiry)]
        public PaymentsDueWidgetModel GetPaymentsDue()
        {
            using (DoGadgetRead())
            {
                var model = new PaymentsDueWidgetModel();

                // Each returned row becomes a PaymentsDue entry. An empty result set gives an
                // empty list.
                var paymentsDue = Session.GetObjectsFromSproc<PaymentsDue>("dbo.Gadget_PaymentsDue").ToList();

                var result = new PaymentsDueWidgetModel { PaymentsDue = paymentsDue };

                return result;
            }
        }

        /// <summary>
        /// Gets the contract expiring dashboard info.
        /// </summary>
        /// <returns></returns>
        [Cache(CacheScope.Instance, 3600, cachedName: c_DashboardCacheContracts)]
        public ContractExpire GetContractExpire()
        {
            using (DoGadgetRead())
            {
                var contractExpire = new ContractExpire();
                contractExpire.Days = c_ContractsDefaultDays;
                // Days is set first because the filter lambda reads contractExpire.Days. With Days
                // = 30, thresholds 0 and 30 are counted, while 31 and −1 are not.
                contractExpire.ContractsCount = Session.Query<ContractListModel>().Where(contract => contract.ContractExpiryThreshold >= 0 && contract.ContractExpiryThreshold <= contractExpire.Days).Count();

                return contractExpire;
            }
        }

        /// <summary>
        /// Gets the contract rewnewals dashboard info.
        /// </summary>
        /// <returns></returns>
        [Cache(CacheScope.Instance, 3600, cachedName: c_DashboardCacheContracts)]
        public ContractRenewals GetContractRenewals()
        {
            using (DoGadgetRead())
            {
                var contractRenewals = new ContractRenewals();
                contractRenewals.Days = c_ContractsDefaultDays;
                // The same 0-to-Days inclusive window as the expiry gadget, applied to
                // ContractRenewalThreshold. Days is assigned before the lambda reads it.
                contractRenewals.ContractsCount = Session.Query<ContractListModel>().Where(contract => contract.ContractRenewalThreshold >= 0 && contract.ContractRenewalThreshold <= contractRenewals.Days).Count();

                return contractRenewals;
            }
        }

        /// <summary>
        /// Gets the contract reviews dashboard
        /// </summary>
        /// <returns></returns>
        [Cache(CacheScope.Instance, 3600, cachedName: c_DashboardCacheContracts)]
        public ContractReviews GetContractReviews()
        {
            using (DoGadgetRead())
            {
                var contractReviews = new ContractReviews();
                contractReviews.Days = c_ContractsDefaultDays;
                // Counts contracts whose ContractReviewThreshold is between 0 and 30 inclusive.
                // Negative thresholds are excluded.
                contractReviews.ContractsCount = Session.Query<ContractListModel>().Where(contract => contract.ContractReviewThreshold >= 0 && contract.ContractReviewThreshold <= contractReviews.Days).Count();

                return contractReviews;
            }
        }

        /// <summary>
        /// Gets the count of unauthorized installations that should be displayed 
        /// </summary>
        [Cache(CacheScope.Instance, c_DashboardCacheExpiry)]
        public UnauthorizedInstallations GetUnauthorizedInstallationCount()
        {
            using (DoGadgetRead())
            {
                // Both filters must hold: an application counts only if it has installs and its
                // Status equals the Unauthorized enum value, compared as an int.
                return new UnauthorizedInstallations
                {
                    Count = Session.Query<ApplicationsListModel>().Where(application => application.HasInstalls).Where(application => application.Status == (int)ApplicationStatus.Unauthorized).Count()
                };
            }
        }

        /// <summary>
        /// Gets the count of assets awaiting inventory that should be displayed on the unassigned gadget
        /// </summary>
        [Cache(CacheScope.Instance, c_DashboardCacheExpiry)]
        public AssetsAwaitingInventory GetAssetsAwaitingInventoryCount()
        {
            using (DoGadgetRead())
            {
                // FirstOrDefault returns null when the query yields no row, so callers must allow
                // a null model.
                return Session.Query<AssetsAwaitingInventory>().FirstOrDefault();
            }
        }

        /// <summary>
        /// Gets the dashboard information.
        /// </summary>
        /// <returns>The dashboard information</returns>
        public DashboardModel GetDashboardInfo()
        {
            var operatorId = HttpContext.Current.Wrapper().GetOperatorID();

            // Visible widgets are gathered first, then the dropdown lists, then the operator info.
            // The last step saves a new ComplianceOperatorDashboard record when the operator has
            // none yet.
            var widgetsToRender = GetWidgetsToRender();

            StringWithMultiKey<int> availableWidgetsComboBox;
            StringWithKey<int> availableTemplateComboBox;
            GetAvailableDashboardDropdownData(out availableWidgetsComboBox, out availableTemplateComboBox);

            var operatorDashboardInfo = GetCurrentOperatorDashboardInfo();

            var model = new DashboardModel
            {
                Widgets = widgetsToRender,
                AvailableWidgets = availableWidgetsComboBox,
                AvailableDashboardTemplates = availableTemplateComboBox,
                OperatorDashboardInfo = operatorDashboardInfo
            };

            return model;
        }

        /// <summary>Adds the selected widget to the current operator's dashboard</summary>
        public void AddComplianceOperatorWidgets(int[] complianceOperatorDashboardWidgetIDs)
        {
            //Adjust DisplayOrder for all widgets to make room for the new widget
            var complianceOperatorDashboardWidgetCollection = DatabaseLayer.ComplianceOperatorDashboardWidget.GetAllByComplianceOperatorID(CurrentOperatorID);
            // Shifts every existing widget down by the number being added, so the new widgets take
            // display orders 1..n at the top. For example, existing orders 1 and 2 plus two new
            // IDs become 3 and 4, and the new widgets get 1 and 2.
            foreach (var complianceOperatorDashboardWidget in complianceOperatorDashboardWidgetCollection) {
                complianceOperatorDashboardWidget.DisplayOrder += complianceOperatorDashboardWidgetIDs.Length;
            }

            for (var i = 0; i < complianceOperatorDashboardWidgetIDs.Length; i++) {
                // The array holds DashboardWidgetIDs, not row IDs. The new rows are added to the
                // same collection, so a single SaveAll persists both the shifted rows and the
                // added ones.
                complianceOperatorDashboardWidgetCollection.Add(new ComplianceOperatorDashboardWidget {
                    ComplianceOperatorID = CurrentOperatorID,
                    DashboardWidgetID = complianceOperatorDashboardWidgetIDs[i],
                    DisplayOrder = i + 1
                });
            }

            // The returned record is used without a null check, so the operator's dashboard record
            // must already exist. GetCurrentOperatorDashboardInfo creates it when the dashboard is
            // first shown. IsModified marks the layout as diverged from its template.
            var complianceOperatorDashboard = DatabaseLayer.ComplianceOperatorDashboard.GetByComplianceOperatorID(CurrentOperatorID);
            complianceOperatorDashboard.IsModified = true;
            DatabaseLayer.ComplianceOperatorDashboard.Save(complianceOperatorDashboard);

            DatabaseLayer.ComplianceOperatorDashboardWidget.SaveAll(complianceOperatorDashboardWidgetCollection);
        }

        /// <summary>
        /// Deletes the selected widgets from the current user's dashboard.
        /// </summary>
        public void DeleteComplianceOperatorWidgets(int[] complianceOperatorDashboardWidgetIDs)
        {
            // Everything up to the commit runs in one transaction. Any exception rolls it back and
            // is rethrown; the commit happens only after the try block completes.
            DatabaseLayer.BeginTransaction();
            try {
                // Collects the row IDs owned by the current operator, so IDs in the request that
                // belong to another operator, or do not exist, are skipped rather than removed.
                var operatorWidgetIDs = new HashSet<int>();
                foreach (var operatorWidget in DatabaseLayer.ComplianceOperatorDashboardWidget.GetAllByComplianceOperatorID(CurrentOperatorID)) {
                    operatorWidgetIDs.Add(operatorWidget.ComplianceOperatorDashboardWidgetID);
                }

                // The array holds ComplianceOperatorDashboardWidgetIDs (row IDs), unlike
                // AddComplianceOperatorWidgets, which takes DashboardWidgetIDs. Duplicate IDs lead
                // to repeated RemoveByID calls for the same row.
                foreach (var complianceOperatorDashboardWidgetId in complianceOperatorDashboardWidgetIDs) {
                    if (operatorWidgetIDs.Contains(complianceOperatorDashboardWidgetId)) {
                        DatabaseLayer.ComplianceOperatorDashboardWidget.RemoveByID(complianceOperatorDashboardWidgetId);
                    }
                }

                // After removal the operator's dashboard is flagged as modified, so it no longer
                // counts as matching its template.
                var complianceOperatorDashboard = DatabaseLayer.ComplianceOperatorDashboard.GetByComplianceOperatorID(CurrentOperatorID);
                complianceOperatorDashboard.IsModified = true;
                DatabaseLayer.ComplianceOperatorDashboard.Save(complianceOperatorDashboard);
            }
            catch {
                DatabaseLayer.RollbackTransaction();
                throw;
            }
            DatabaseLayer.CommitTransaction();
        }

        /// <summary>
        /// Saves the current user's dashboard changes to their ComplianceOperatorWidget entries.
        /// </summary>
        /// <param name="complianceOperatorDashboardWidgetIDsByDisplayOrder">
        /// The new DisplayOrder of each ComplianceOperatorDashboardWidgetID kept on the user's dashboard.
        /// Widgets that are not listed are deleted.
        /// </param>
        public void SaveDashboard(Dictionary<int, int> complianceOperatorDashboardWidgetIDsByDisplayOrder)
        {
            // Keys of the dictionary are row IDs and values are the new display orders. For
            // example, rows 10, 11 and 12 with {10: 2, 12: 1} put 12 first and 10 second, and row
            // 11 has Delete called on it.
            var complianceOperatorDashboardWidgetCollection = DatabaseLayer.ComplianceOperatorDashboardWidget.GetAllByComplianceOperatorID(CurrentOperatorID);
            foreach (var complianceOperatorDashboardWidget in complianceOperatorDashboardWidgetCollection)
            {
                if (complianceOperatorDashboardWidgetIDsByDisplayOrder.ContainsKey(complianceOperatorDashboardWidget.ComplianceOperatorDashboardWidgetID)) {
                    complianceOperatorDashboardWidget.DisplayOrder = complianceOperatorDashboardWidgetIDsByDisplayOrder[complianceOperatorDashboardWidget.ComplianceOperatorDashboardWidgetID];
                }
                else {
                    // Deleted rows stay in the collection that is handed to SaveAll below.
                    complianceOperatorDashboardWidget.Delete();
                }
            }

            // Read before the transaction starts, so only the two saves run inside it. The record
            // must exist, because it is used without a null check.
            var complianceOperatorDashboard = DatabaseLayer.ComplianceOperatorDashboard.GetByComplianceOperatorID(CurrentOperatorID);
            complianceOperatorDashboard.IsModified = true;

            DatabaseLayer.BeginTransaction();

            DatabaseLayer.ComplianceOperatorDashboard.Save(complianceOperatorDashboard);
            DatabaseLayer.ComplianceOperatorDashboardWidget.SaveAll(complianceOperatorDashboardWidgetCollection);

            DatabaseLayer.CommitTransaction();
        }

        /// <summary>
        /// Creates a new dashboard template based on the user's current dashboard configuration.
        /// </summary>
        /// <param name="templateName">The name of the template.</param>
        public void CreateDashboardTemplateFromCurrentOperatorDashboard(string templateName)
        {
            // A new template gets a fresh Guid and the supplied name. Its DashboardTemplateID is
            // read only after it has been saved below.
            var dashboardTemplate = new DashboardTemplate {
                DashboardTemplateUid = Guid.NewGuid(),
                DefaultName = templateName
            };

            var complianceOperatorDashboardWidgetCollection = DatabaseLayer.ComplianceOperatorDashboardWidget.GetAllByComplianceOperatorID(CurrentOperatorID);

            DatabaseLayer.BeginTransaction();
            try {
                // The template is saved first, before its DashboardTemplateID is copied into the
                // widget rows and the operator record.
                DatabaseLayer.DashboardTemplate.Save(dashboardTemplate);

                var dashboardTemplateWidgetCollection = new DashboardTemplateWidgetCollection();
                foreach (var complianceOperatorDashboardWidget in complianceOperatorDashboardWidgetCollection)
                {
                    // Copies only the widget ID and display order of each operator row into the
                    // new template.
                    dashboardTemplateWidgetCollection.Add(new DashboardTemplateWidget
                    {
                        DashboardTemplateID = dashboardTemplate.DashboardTemplateID,
                        DashboardWidgetID = complianceOperatorDashboardWidget.DashboardWidgetID,
                        DisplayOrder = complianceOperatorDashboardWidget.DisplayOrder
                    });
                }
                DatabaseLayer.DashboardTemplateWidget.SaveAll(dashboardTemplateWidgetCollection);

                // The operator is now linked to the template it just produced, at version 1 and
                // unmodified, because its layout matches the template exactly.
                var complianceOperatorDashboard = DatabaseLayer.ComplianceOperatorDashboard.GetByComplianceOperatorID(CurrentOperatorID);
                complianceOperatorDashboard.DashboardTemplateID = dashboardTemplate.DashboardTemplateID;
                complianceOperatorDashboard.Version = 1;
                complianceOperatorDashboard.IsModified = false;
                DatabaseLayer.ComplianceOperatorDashboard.Save(complianceOperatorDashboard);

                DatabaseLayer.CommitTransaction();
            }
            catch {
                DatabaseLayer.RollbackTransaction();
                throw;
            }
        }

        /// <summary>
        /// Deletes the dashboard template.
        /// </summary>
        /// <param name="dashboardTemplateID">The dashboard template ID.</param>
        public void DeleteDashboardTemplate(int dashboardTemplateID)
        {
            DatabaseLayer.BeginTransaction();
            try
            {
                // Detaches every operator dashboard that uses this template by nulling its
                // template reference, so no dashboard still points at the template once it is
                // removed.
                var complianceOperatorDashboardCollection = DatabaseLayer.ComplianceOperatorDashboard.GetAllByDashboardTemplateID(dashboardTemplateID);
                foreach (var complianceOperatorDashboard in complianceOperatorDashboardCollection) {
                    complianceOperatorDashboard.DashboardTemplateIDNullable = null;
                }
                DatabaseLayer.ComplianceOperatorDashboard.SaveAll(complianceOperatorDashboardCollection);

                // The template is removed only after the dashboards are saved, and both steps are
                // inside the same transaction.
                DatabaseLayer.DashboardTemplate.RemoveByID(dashboardTemplateID);
            }
            catch {
                DatabaseLayer.RollbackTransaction();
                throw;
            }
            DatabaseLayer.CommitTransaction();
        }

        /// <summary>
        /// Updates the selected dashboard template based on the user's current dashboard configuration.
        /// </summary>
        /// <param name="dashboardTemplateID">The ID of the template.</param>
        public void UpdateDashboardTemplateFromCurrentOperatorDashboard(int dashboardTemplateID)
        {
            // The template is used without a null check, so the ID must exist. The operator's
            // current widget rows are read before the transaction starts.
            var dashboardTemplate = DatabaseLayer.DashboardTemplate.GetByID(dashboardTemplateID);
            var complianceOperatorDashboardWidgetCollection = DatabaseLayer.ComplianceOperatorDashboardWidget.GetAllByComplianceOperatorID(CurrentOperatorID);

            DatabaseLayer.BeginTransaction();
            try {
                var dashboardTemplateWidgetCollection = new DashboardTemplateWidgetCollection();
                foreach (var complianceOperatorDashboardWidget in complianceOperatorDashboardWidgetCollection)
                {
                    dashboardTemplateWidgetCollection.Add(new DashboardTemplateWidget
                    {
                        DashboardTemplateID = dashboardTemplate.DashboardTemplateID,
                        DashboardWidgetID = complianceOperatorDashboardWidget.DashboardWidgetID,
                        DisplayOrder = complianceOperatorDashboardWidget.DisplayOrder
                    });
                }

                // Raising the version lets other operators on this template detect the change. For
                // example, moving from 3 to 4 leaves their dashboard Version at 3, so
                // GetCurrentOperatorDashboardInfo reports Latest 4 against Original 3.
                dashboardTemplate.Version++;
                DatabaseLayer.DashboardTemplate.Save(dashboardTemplate);

                // The template's old widget rows are removed before the new set is saved,
                // replacing its layout wholesale rather than merging it.
                DatabaseLayer.DashboardTemplateWidget.RemoveAllByDashboardTemplateID(dashboardTemplateID);
                DatabaseLayer.DashboardTemplateWidget.SaveAll(dashboardTemplateWidgetCollection);

                // The current operator now matches the template exactly, so it takes the new
                // version and IsModified is cleared.
                var complianceOperatorDashboard = DatabaseLayer.ComplianceOperatorDashboard.GetByComplianceOperatorID(CurrentOperatorID);
                complianceOperatorDashboard.DashboardTemplateID = dashboardTemplate.DashboardTemplateID;
                complianceOperatorDashboard.Version = dashboardTemplate.Version;
                complianceOperatorDashboard.IsModified = false;
                DatabaseLayer.ComplianceOperatorDashboard.Save(complianceOperatorDashboard);

                DatabaseLayer.CommitTransaction();
            }
            catch {
                DatabaseLayer.RollbackTransaction();
                throw;
            }
        }

        /// <summary>
        /// Replaces the current dashboard with the configuration of the selected dashboard template.
        /// </summary>
        /// <param name="dashboardTemplateID">The ID of the dashboard template.</param>
        public void ReplaceCurrentDashboardFromTemplate(int dashboardTemplateID)
        {
            // Unlike the template-saving methods, this copy also carries each template widget's
            // custom settings and comment onto the operator's new rows.
            var dashboardTemplateWidgetCollection = DatabaseLayer.DashboardTemplateWidget.GetAllByDashboardTemplateID(dashboardTemplateID);

            var complianceOperatorDashboardWidgetCollection = new ComplianceOperatorDashboardWidgetCollection();
            foreach (var dashboardTemplateWidget in dashboardTemplateWidgetCollection)
            {
                complianceOperatorDashboardWidgetCollection.Add(new ComplianceOperatorDashboardWidget {
                    ComplianceOperatorID = CurrentOperatorID,
                    DashboardWidgetID = dashboardTemplateWidget.DashboardWidgetID,
                    DisplayOrder = dashboardTemplateWidget.DisplayOrder,
                    CustomSettingsNullable = dashboardTemplateWidget.CustomSettingsNullable,
                    CommentNullable = dashboardTemplateWidget.Comment
                });
            }

            var complianceOperatorDashboard = DatabaseLayer.ComplianceOperatorDashboard.GetByComplianceOperatorID(CurrentOperatorID);
            // Creates the operator's dashboard record when none exists yet. It is saved along with
            // the widgets below.
            if (complianceOperatorDashboard == null) {
                complianceOperatorDashboard = new ComplianceOperatorDashboard {
                    ComplianceOperatorID = CurrentOperatorID
                };
            }

            // The template must exist, because it is used without a null check. The operator takes
            // its ID and version and is marked unmodified.
            var dashboardTemplate = DatabaseLayer.DashboardTemplate.GetByID(dashboardTemplateID);
            complianceOperatorDashboard.DashboardTemplateID = dashboardTemplate.DashboardTemplateID;
            complianceOperatorDashboard.Version = dashboardTemplate.Version;
            complianceOperatorDashboard.IsModified = false;

            DatabaseLayer.BeginTransaction();

            // All of the operator's existing rows are removed before the template copy is saved,
            // in one transaction, so the dashboard ends up as exactly the template's widgets.
            DatabaseLayer.ComplianceOperatorDashboardWidget.RemoveAllByComplianceOperatorID(CurrentOperatorID);
            DatabaseLayer.ComplianceOperatorDashboardWidget.SaveAll(complianceOperatorDashboardWidgetCollection);
            DatabaseLayer.ComplianceOperatorDashboard.Save(complianceOperatorDashboard);

            DatabaseLayer.CommitTransaction();
        }

        /// <summary>Gets the available dashboard components.</summary>
        private void GetAvailableDashboardDropdownData(out StringWithMultiKey<int> availableWidgetsComboBox, out StringWithKey<int> availableTemplateComboBox)
        {
            var dashboardWidgetCollection = DatabaseLayer.DashboardWidget.GetAll();
            var availableWidgets = new NameIDInfoI18NCollection();
            foreach (var dashboardWidget in dashboardWidgetCollection) {
                // WidgetConfig must be a JSON object with an "action" entry. Without one, the
                // dynamic ToString call on the missing value throws.
                var widgetConfig = JsonConvert.DeserializeObject(dashboardWidget.WidgetConfig);

                // A widget is listed only when the user has access to its configured action,
                // checked as a non-GET request.
                if (AccessRightHelper.HasAccessToAction(((dynamic)widgetConfig)["action"].ToString(), isHttpGet: false)) {
                    // A non-empty NameResourceName wins over DefaultName. The chosen name is
                    // passed as both name arguments of NameIDInfoI18N.
                    var dashboardWidgetName = String.IsNullOrEmpty(dashboardWidget.NameResourceName) ?
                        dashboardWidget.DefaultName :
                        dashboardWidget.NameResourceName;
                    availableWidgets.Add(new NameIDInfoI18N(dashboardWidget.DashboardWidgetID, dashboardWidgetName, dashboardWidgetName));
                }
            }
            // The widget list starts with no selected keys (an empty int array).
            availableWidgetsComboBox = new StringWithMultiKey<int>(new int[0], availableWidgets);


            var dashboardTemplateCollection = DatabaseLayer.DashboardTemplate.GetAll();
            var availableTemplates = new NameIDInfoI18NCollection();
            foreach (var dashboardTemplate in dashboardTemplateCollection) {
                // The same name rule as for widgets: an empty or null NameResourceName falls back
                // to DefaultName. Templates are not filtered by access rights.
                var dashboardTemplateName = String.IsNullOrEmpty(dashboardTemplate.NameResourceName) ?
                    dashboardTemplate.DefaultName :
                    dashboardTemplate.NameResourceName;
                availableTemplates.Add(new NameIDInfoI18N(dashboardTemplate.DashboardTemplateID, dashboardTemplateName, dashboardTemplateName));
            }
            // Key 0 is passed as the initial selection of the template dropdown.
            availableTemplateComboBox = new StringWithKey<int>(0, availableTemplates);
        }

        /// <summary>Gets the user widgets to render.</summary>
        private List<WidgetDetail> GetWidgetsToRender()
        {
            // Rows come back already sorted by display order, and that order is kept in the
            // returned list.
            var complianceOperatorDashboardViewCollection = DatabaseLayer.ComplianceOperatorDashboardView.GetAllOrderedByDisplayOrder();
            var widgetsToRender = new List<WidgetDetail>();
            foreach (var complianceOperatorDashboardView in complianceOperatorDashboardViewCollection)
            {
                var widgetConfig = JsonConvert.DeserializeObject(complianceOperatorDashboardView.WidgetConfig);

                // Uses the same access check as the dropdown, so a widget whose action is denied
                // is neither rendered nor offered.
                if (AccessRightHelper.HasAccessToAction(((dynamic)widgetConfig)["action"].ToString(), isHttpGet: false)) {
                    try {
                        // columnSpan defaults to 1 when the config has no such key. For example,
                        // "columnSpan": 2 yields 2. The IDictionary cast requires the config to be
                        // a JObject, and int.Parse throws on a non-integer value.
                        widgetsToRender.Add(new WidgetDetail {
                            ComplianceOperatorDashboardWidgetID = complianceOperatorDashboardView.ComplianceOperatorDashboardWidgetID,
                            DashboardWidgetID = complianceOperatorDashboardView.DashboardWidgetID,
                            PartialView = ((dynamic)widgetConfig)["view"],
                            Action = ((dynamic)widgetConfig)["action"],
                            ColumnSpan = ((IDictionary<string, JToken>)widgetConfig).ContainsKey("columnSpan") ? int.Parse(((dynamic)widgetConfig)["columnSpan"].ToString()) : 1,
                            WidgetConfig = complianceOperatorDashboardView.WidgetConfig,
                            CustomSettings = complianceOperatorDashboardView.CustomSettings
                        });
                    }
                    catch {
                        throw;
                    }
                }
            }
            return widgetsToRender;
        }

        /// <summary>Gets information about the current user's dashboard.</summary>
        private OperatorDashboardInfo GetCurrentOperatorDashboardInfo()
        {
            // Starts as the type's default value. When no template is found, it is returned
            // without a template name or versions.
            var operatorDashboardInfo = default(OperatorDashboardInfo);
            var complianceOperatorDashboard = DatabaseLayer.ComplianceOperatorDashboard.GetByComplianceOperatorID(CurrentOperatorID);
            // On first visit a dashboard record is created and saved immediately. The
            // widget-editing methods later read this record without a null check.
            if (complianceOperatorDashboard == null) {
                complianceOperatorDashboard = new ComplianceOperatorDashboard {
                    ComplianceOperatorID = CurrentOperatorID
                };
                DatabaseLayer.ComplianceOperatorDashboard.Save(complianceOperatorDashboard);
            }

            // Looks up the template by the record's DashboardTemplateID. No match leaves the info
            // at its default.
            var currentDashboardTemplate = DatabaseLayer.DashboardTemplate.GetByID(complianceOperatorDashboard.DashboardTemplateID);
            if (currentDashboardTemplate != null) {
                // A non-null NameResourceName is preferred; otherwise DefaultName is used.
                if (currentDashboardTemplate.NameResourceName != null) {
                    operatorDashboardInfo.DashboardTemplateName = currentDashboardTemplate.NameResourceName;
                }
                else {
                    operatorDashboardInfo.DashboardTemplateName = currentDashboardTemplate.DefaultName;
                }

                // The operator's recorded version is compared with the template's current version.
                // An operator at 2 on a template now at 3 sees that the template has changed since
                // it was applied.
                operatorDashboardInfo.OriginalDashboardVersion = DatabaseLayer.ComplianceOperatorDashboard.GetByComplianceOperatorID(CurrentOperatorID).Version;
                operatorDashboardInfo.LatestDashboardVersion = currentDashboardTemplate.Version;
                operatorDashboardInfo.IsModified = complianceOperatorDashboard.IsModified;
            }
            return operatorDashboardInfo;
        }

        /// <summary>
        /// Every gadget getter wraps its read in this, passing false to DoDirtyReadTransaction. The
        /// returned disposable ends the read when the using block exits.
        /// </summary>
        private IDisposable DoGadgetRead()
        {
            return Session.DoDirtyReadTransaction(false);
        }
    }
}
