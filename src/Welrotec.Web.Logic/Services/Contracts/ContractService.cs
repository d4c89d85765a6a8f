/*
 * Serves contract screens by reading contract lists, grids and search results through the shared
 * database session, and hands loading, saving and deleting of edit models to the injected
 * persistence strategy. Most grid getters first point the session at a SQL table function for
 * their model type, passing the contract ID and any pending list changes, and then query that
 * model, so the two calls must stay in that order. Saving and deleting clear the user-scoped
 * dashboard contracts cache. Contract types come from the legacy logic layer.
 */
using Welrotec.Web.Core;
using Welrotec.Web.Core.Caching;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Core.Persistence;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.Contracts;
using Welrotec.Web.Logic.Persistence;
using Welrotec.Web.Logic.Services.SystemSettings;
using GalveTix.Compliance.Database.API;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;

namespace Welrotec.Web.Logic.Services.Contracts
{
    public class ContractService : LogicServiceBase<IContractService>, IContractService
    {
        /// <summary>
        /// Does the load, load-empty, load-multiple, refresh, save and delete work for contract
        /// edit models; it is set once in the constructor and is not null after it.
        /// </summary>
        private ContractEditPersistenceStrategy editPersistenceStrategy;
        ISystemSettingsService m_systemSettings;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="databaseLayer">Compliance database layer.</param>
        /// <param name="persistenceStrategy">A persistence strategy to add and save edit models.</param>
        /// <param name="systemSettings">A settings service for all system settings operations.</param>
        public ContractService(IComplianceDatabaseLayer databaseLayer, ContractEditPersistenceStrategy persistenceStrategy, ISystemSettingsService systemSettings)
            : base(databaseLayer)
        {
            // Both dependencies are checked here, so a missing one fails at construction rather
            // than on first use; the database layer goes to the base class.
            Ensure.ArgumentNotNull("persistenceStrategy", persistenceStrategy);
            Ensure.ArgumentNotNull("systemSettings", systemSettings);

            this.editPersistenceStrategy = persistenceStrategy;
            this.m_systemSettings = systemSettings;
        }

        public IEnumerable<ContractListModel> GetAllContracts()
        {
            // Queries contract rows and passes, as a function, the custom property info for the
            // contract reporting entity type alongside the query.
            IEnumerable<ContractListModel> contracts = Session.QueryCustom<ContractListModel>(() => CustomPropertyHelper.GetAllCustomPropertiesInfoForObject((int)CustomReportingEntityType.Contract));
            return contracts;
        }

        public int DeleteContracts(IEnumerable<int> contractIds)
        {
            // Narrows the requested IDs through the session's current-user key check for the
            // "delete" action, and only that subset is deleted and counted: passing 5 IDs of which
            // 3 pass the check deletes 3 and returns 3.
            List<int> idsOwnedByUser = Session.GetKeysByCurrentUser<GalveTix.Compliance.Database.API.Contract>(contractIds, "delete");
            editPersistenceStrategy.Delete(idsOwnedByUser);

            // Runs after the delete, and runs even when no ID passed the check.
            InValidateCacheForDashboardContracts();

            return idsOwnedByUser.Count;
        }

        public ContractEditModel GetEmptyContractForEdit(int type)
        {
            ContractEditModel model = editPersistenceStrategy.LoadEmpty(type);
            return model;
        }

        public ContractEditModel GetContractForEdit(int contractId)
        {
            ContractEditModel model = editPersistenceStrategy.Load(contractId);
            return model;
        }

        public ContractEditModel GetContractsForEdit(int[] contractIds)
        {
            return editPersistenceStrategy.LoadMultiple(contractIds);
        }

        public IEnumerable<ContractSearchModel> SearchForContract(string searchText, int searchParam = 0)
        {
            // Leaves out the contract whose ID equals searchParam, so 42 excludes contract 42, and
            // the default 0 excludes only a contract with ID 0; the filtered query is then wrapped
            // with the search text.
            return new SearchQueryable<ContractSearchModel>(
                        Session.Query<ContractSearchModel>()
                        .Where(c => c.ContractId != searchParam),
                        searchText);
        }

        public void SaveContract(ContractEditModel contractEditModel)
        {
            // A null model is ignored, so nothing is saved and the dashboard cache is left as it
            // is.
            if (contractEditModel == null)
            {
                return;
            }
            editPersistenceStrategy.Save(contractEditModel);

            // Reached only if Save returns, so a save that throws leaves the cache untouched.
            InValidateCacheForDashboardContracts();
        }

        /// <summary>
        /// Implementation of Cache key for Dashboard contracts.
        /// </summary>
        private const string c_DashboardCacheContracts = "DashboardCacheContracts";

        /// <summary>
        /// Clears only the current user's entry under the dashboard contracts key, not other users'
        /// entries, and relies on HttpContext.Current, so it needs a live web request.
        /// </summary>
        private static void InValidateCacheForDashboardContracts()
        {
            HttpContext.Current.Cache.Invalidate(CacheScope.User, c_DashboardCacheContracts);
        }

        public IEnumerable<ContractPurchaseListModel> GetContractPurchases(int? contractId, ListChanges<int> changes)
        {
            // Points the session's query for this model at the grid function, with the contract ID
            // for {0} and the pending changes bound to @Changes; the Query call that follows must
            // come after this.
            Session.SetChangesTableFunction<ContractPurchaseListModel, int>("dbo.Grid_ContractPurchaseListModelByContract({0}, @Changes)", changes, contractId);
            return Session.Query<ContractPurchaseListModel>();
        }

        public IEnumerable<ContractLicensesListModel> GetContractLicenses(int? contractId, ListChanges<int> changes)
        {
            Session.SetChangesTableFunction<ContractLicensesListModel, int>("dbo.Grid_ContractLicensesListModelByContract({0}, @Changes)", changes, contractId);
            return Session.Query<ContractLicensesListModel>();
        }

        public IEnumerable<PaymentScheduleListModel> GetContractPaymentSchedules(int? contractId, ListChanges<int> changes)
        {
            Session.SetChangesTableFunction<PaymentScheduleListModel, int>("dbo.Grid_ContractPaymentSchedule({0}, @Changes)", changes, contractId);
            return Session.Query<PaymentScheduleListModel>();
        }

        public IEnumerable<ContractAssetsListModel> GetRelatedAssets(int? contractId, ListChanges<int> changes)
        {
            Session.SetChangesTableFunction<ContractAssetsListModel, int>("dbo.Grid_ContractAssetsListModelByContract({0}, @Changes)", changes, contractId);
            return Session.Query<ContractAssetsListModel>();
        }

        public IEnumerable<ContractVendorListModel> GetContractAddtionalVendors(int? contractId, ListChanges<int> changes)
        {
            // Additional vendors are the rows that are not third-party, so the shared helper gets
            // isThirdParty as false.
            return GetVendorsWithChanges(contractId, false, changes);
        }

        private IEnumerable<ContractVendorListModel> GetVendorsWithChanges(int? contractId, bool isThirdParty, ListChanges<int> changes)
        {
            // isThirdParty fills {1}, so one function serves both vendor grids;
            // GetContract3rdPartyVendors passes true.
            Session.SetChangesTableFunction<ContractVendorListModel, int>("dbo.Grid_ContractVendorListModelByContract({0}, {1}, @Changes)", changes, contractId, isThirdParty);
            return Session.Query<ContractVendorListModel>();
        }

        public IEnumerable<ContractVendorListModel> GetContract3rdPartyVendors(int? contractId, ListChanges<int> changes)
        {
            return GetVendorsWithChanges(contractId, true, changes);
        }

        public IEnumerable<ContractHistoryListModel> GetContractHistory(int? contractId)
        {
            return Session.GetHistoryModel<ContractHistoryListModel>(h => h.ContractID == contractId);
        }

        public IEnumerable<ContractResponsibilitesListModel> GetContractResponsibilitiesUsers(int? contractId, ListChanges<int, ContractResponsibilitesEditModel> changes)
        {
            // Same table-function pattern, but each change carries a
            // ContractResponsibilitesEditModel value rather than a bare ID.
            Session.SetChangesTableFunction<ContractResponsibilitesListModel, ContractResponsibilitesEditModel>("dbo.Grid_ContractResponsibilitesListModelByContract({0}, @Changes)", changes, contractId);
            return Session.Query<ContractResponsibilitesListModel>();
        }

        public IEnumerable<ContractResponsibilitesListModel> SearchForResponsibilitiesUsers(string searchText)
        {
            return null;
        }

        public NameIDInfoI18NCollection GetContractTypes()
        {
            ContractTypeInfoCollection types = CreateLegacyLogic().ContractTypeGetAll();
            return new NameIDInfoI18NCollection(types);
        }

        public void SetModelForEdit(ContractEditModel model)
        {
            editPersistenceStrategy.RefreshModel(model);
        }

        public IEnumerable<TermsConditionListModel> GetTermsAndConditions(int? contractId, ListChanges<int, TermsConditionEditModel> termsConditions)
        {
            // Unlike the other grids, the changes are turned into XML here and passed as the
            // second function argument through OverrideTableName instead of
            // SetChangesTableFunction.
            var changeXml = termsConditions.ToXml();
            Session.OverrideTableName<TermsConditionListModel>("dbo.Grid_MergeTermsandConditions({0},{1})", contractId, changeXml);
            return Session.Query<TermsConditionListModel>();
        }

        public IEnumerable<ContractsWithExpiringTermsConditionsModel> GetAllContractsWithExpiringTermsConditions(int daysToExpiry)
        {
            // The day count fills the function's only argument, and the custom-property query that
            // follows reads from it, as in GetAllContracts.
            Session.OverrideTableName<ContractsWithExpiringTermsConditionsModel>("dbo.Grid_ContractsWithExpiringTermsAndConditions({0})", daysToExpiry);
            IQueryable<ContractsWithExpiringTermsConditionsModel> contracts = Session.QueryCustom<ContractsWithExpiringTermsConditionsModel>(() => CustomPropertyHelper.GetAllCustomPropertiesInfoForObject((int)CustomReportingEntityType.Contract));
            return contracts;
        }

        public IEnumerable<ExpiringTermsConditionsModel> GetExpiringTermsConditionsForContract(int contractId, int thresholdval)
        {
            IEnumerable<ExpiringTermsConditionsModel> expiringTermsConditions = null;
            // A negative threshold keeps rows whose Threshold is below it, so -5 keeps values
            // under -5. A zero or positive one keeps values above 0 and below it, so 30 keeps
            // values between 0 and 30 exclusive, and 0 matches no row.
            if (thresholdval < 0)
            {
                expiringTermsConditions = Session.Query<ExpiringTermsConditionsModel>().Where(tnsc => tnsc.ContractID == contractId && tnsc.Threshold < thresholdval);
            }
            else
            {
                expiringTermsConditions = Session.Query<ExpiringTermsConditionsModel>().Where(tnsc => tnsc.ContractID == contractId && tnsc.Threshold > 0 && tnsc.Threshold < thresholdval);
            }
            return expiringTermsConditions;
        }

        public IEnumerable<ContractPaymentSearchTreeListModel> SearchForContractsAndRelatedPaymentSchedules(string searchText)
        {
            // The callback sets the table function on the session and returns the queryable
            // unchanged, so that override is its only effect.
            return new GridQueryable<ContractPaymentSearchTreeListModel>(
                Session.Query<ContractPaymentSearchTreeListModel>(),
                searchText,
                (wrapper, contractPaymentSchedule) =>
                {
                    // Null expanded IDs become an empty sequence, so the XML argument is still
                    // built.
                    var contractIds = wrapper.ExpandedIds != null ? wrapper.ExpandedIds.Cast<string>() : Enumerable.Empty<string>();
                    var contractIdsXml = Conversion.ToXml(contractIds);

                    // Tree mode is passed as 1 or 0, and the ID XML is wrapped in XpoXmlValue.
                    Session.OverrideTableName<ContractPaymentSearchTreeListModel>(
                        "dbo.Grid_ContractPaymentScheduleSearchListModel({0}, {1})",
                        (wrapper.IsTree) ? 1 : 0,
                        new GalveTix.Database.Xpo.XpoXmlValue(contractIdsXml)
                    );

                    return contractPaymentSchedule;
                },
                null);

        }

    }
}
