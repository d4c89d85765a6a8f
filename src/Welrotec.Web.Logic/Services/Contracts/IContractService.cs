using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.Contracts;
using GalveTix.Compliance.Database.API;
using System;
using System.Collections.Generic;

namespace Welrotec.Web.Logic.Services.Contracts
{
    /// <summary>
    /// Service behind contract listing, editing and search. The related-list methods take a
    /// nullable contract id together with the unsaved client-side changes to apply over the stored
    /// rows, so the grids on the edit page show pending edits before SaveContract is called.
    /// GetContractsForEdit turns several ids into one edit model, for editing several contracts
    /// together. GetEmptyContractForEdit needs a type even for a blank contract, so the caller must
    /// know which kind is being created. SetModelForEdit also maintains a cache, so a model should
    /// pass through it before display. DeleteContracts returns how many contracts were deleted,
    /// which callers can compare with the number of ids they passed. The expiring-terms methods
    /// take a threshold in days: with daysToExpiry = 30, terms expiring within 30 days are
    /// reported. SearchForContract uses searchParam = 0 when the caller gives none. Being
    /// IDisposable, the owner must dispose an instance.
    /// </summary>
    public interface IContractService : ILogicService, IDisposable
    {
        /// <summary>
        /// Get list of all the contracts
        /// </summary>
        /// <returns>List of contracts</returns>
        IEnumerable<ContractListModel> GetAllContracts();

        /// <summary>
        /// Delete list of all the selected contracts
        /// </summary>
        /// <returns>No. of deleted contracts</returns>
        int DeleteContracts(IEnumerable<int> contractIds);
        /// <summary>
        /// Get contract from Id
        /// </summary>
        /// <param name="contractId">contract id</param>
        /// <returns>Contract edit model</returns>
        ContractEditModel GetContractForEdit(int contractId);
        /// <summary>
        /// Get contracts from ids 
        /// </summary>
        /// <param name="ids">Contract ids</param>
        /// <returns></returns>
        ContractEditModel GetContractsForEdit(int[] ids);

        /// <summary>
        /// Get empty contract to enter new contract
        /// </summary>
        /// <returns>Empty contract edit model</returns>
        ContractEditModel GetEmptyContractForEdit(int type);

        /// <summary>
        /// Save contract
        /// </summary>
        /// <param name="contractEditModel">contract details</param>
        void SaveContract(ContractEditModel contractEditModel);

        /// <summary>
        /// Gets the related purchase of Contract objectid 
        /// </summary>
        /// <param name="contractId">parent contract id</param>
        /// <param name="changes">Unsaved purchase changes</param>
        /// <returns>Collection of related purchase list</returns>
        IEnumerable<ContractPurchaseListModel> GetContractPurchases(int? contractId,ListChanges<int> changes);

        /// <summary>
        /// Gets the related licenses of Contract objectid 
        /// </summary>
        /// <param name="contractId">parent contract id</param>
        /// <param name="changes">Unsaved license changes</param>
        /// <returns>Collection of related license list</returns>
        IEnumerable<ContractLicensesListModel> GetContractLicenses(int? contractId,ListChanges<int> changes);

        /// <summary>
        /// Get related Assets to the Contract objectid 
        /// </summary>
        /// <param name="contractId">parent contract id</param>
        /// <param name="changes">Unsaved asset changes</param>
        /// <returns>Collection of related Asset list</returns>
        IEnumerable<ContractAssetsListModel> GetRelatedAssets(int? contractId,ListChanges<int> changes);

        /// <summary>
        /// Get Contract History 
        /// </summary>
        /// <param name="contractId">object id for which history is needed</param>
        /// <returns>Collection of history list</returns>
        IEnumerable<ContractHistoryListModel> GetContractHistory(int? contractId);
        /// <summary>
        /// Gets the Related Contract Types
        /// </summary>
        /// <returns>NameIDInfo Collection</returns>
        NameIDInfoI18NCollection GetContractTypes();
        /// <summary>
        /// Gets the additional vendors for the selected contract
        /// </summary>
        /// <param name="contractId">contract id</param>
        /// <param name="changes">List of unsaved changes</param>
        /// <returns>Collection of additional vendors</returns>
        IEnumerable<ContractVendorListModel> GetContractAddtionalVendors(int? contractId, ListChanges<int> changes);

        /// <summary>
        /// Gets the 3rd Party Vendors for the selected contract
        /// </summary>
        /// <param name="contractId">contract id</param>
        /// <param name="changes">List of unsaved changes</param>
        /// <returns>Collection of 3rd Parties</returns>
        IEnumerable<ContractVendorListModel> GetContract3rdPartyVendors(int? contractId,ListChanges<int> changes);

        /// <summary>
        /// Gets all the responsibilities listed against a contract
        /// </summary>
        /// <param name="contractId">The contract being edited</param>
        /// <param name="changes">List of any unsaved client-side changes</param>
        /// <returns>Collection of responsibility user set</returns>
        IEnumerable<ContractResponsibilitesListModel> GetContractResponsibilitiesUsers(int? contractId, ListChanges<int, ContractResponsibilitesEditModel> changes);

        /// <summary>
        /// Gets user groups for contract responsibilities modal
        /// </summary>
        /// <param name="searchText">Search text to filter with</param>
        /// <returns>Collection of enterprise group keyvalueid assiociated with contract and role</returns>
        IEnumerable<ContractResponsibilitesListModel> SearchForResponsibilitiesUsers(string searchText);

        /// <summary>
        /// Make all modifications to the contract editing model prior to display and maintain cache.
        /// </summary>
        /// <param name="model">the model being cached</param>
        void SetModelForEdit(ContractEditModel model);

        /// <summary>
        /// Gets all the terms and condition for the given contract
        /// </summary>
        /// <param name="contractId">selected contract id for which terms and condition is to be fetched</param>
        /// <param name="termsConditions">List of any unsaved client-side changes</param>
        /// <returns>Collection of terms and condition model</returns>
        IEnumerable<TermsConditionListModel> GetTermsAndConditions(int? contractId, ListChanges<int, TermsConditionEditModel> termsConditions);

        /// <summary>
        /// Retrieve contracts that has terms and conditions expiring within the threshold specified in the parameter.
        /// </summary>
        /// <param name="daysToExpiry">Threshold for detecting soon-to-expire terms and condition.</param>
        /// <returns>List of contracts with terms and conditions expiring within given threshold.</returns>
        IEnumerable<ContractsWithExpiringTermsConditionsModel> GetAllContractsWithExpiringTermsConditions(int daysToExpiry);

        /// <summary>
        /// Retrieve all terms and conditions that are due to expire within the threshold specified for the contract being viewed.
        /// </summary>
        /// <param name="contractId">Contract Id for the contract that is being viewed.</param>
        /// <param name="thresholdval">Threshold for determining soon to expire terms conditions.</param>
        /// <returns>List of terms and conditions that are due to expire within the given threshold.</returns>
        IEnumerable<ExpiringTermsConditionsModel> GetExpiringTermsConditionsForContract(int contractId, int thresholdval);

        /// <summary>
        /// Gets a list of contract payment schedules.
        /// </summary>
        /// <param name="contractId"></param>
        /// <param name="changes"></param>
        /// <returns></returns>
        IEnumerable<PaymentScheduleListModel> GetContractPaymentSchedules(int? contractId, ListChanges<int> changes);

        /// <summary>
        /// Search for a contract so that related payment schedules can be found.
        /// </summary>
        /// <param name="searchText">Search string used to find contract's name.</param>
        /// <returns>List of payment schedule models which include info about it's related contracts.</returns>
        IEnumerable<ContractPaymentSearchTreeListModel> SearchForContractsAndRelatedPaymentSchedules(string searchText);

        /// <summary>
        /// Search for contracts based on type or text input
        /// </summary>
        /// <param name="searchText">text to search with</param>
        /// <param name="searchParam">param to identify type, contracts, purchaseOrders and salesQuotes</param>
        /// <returns>Related contract collection filtered by type or text input</returns>
        IEnumerable<ContractSearchModel> SearchForContract(string searchText, int searchParam = 0);
    }
}
