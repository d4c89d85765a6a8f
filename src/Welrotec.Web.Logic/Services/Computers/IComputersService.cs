using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.Computers;
using GalveTix.Compliance.Database.API;
using System;
using System.Collections.Generic;

namespace Welrotec.Web.Logic.Services.Computers
{
    /// <summary>
    /// Outcome of checking whether computers can be made active within the licensed device and
    /// server limits. The positive values combine as bits: DeviceLimitExceeded (1) |
    /// ServerLimitExceeded (2) = DeviceAndServerLimitExceeded (3), and NoLimitExceeded is 0. The
    /// enum is not marked [Flags], so compare whole values, and keep the numbers unchanged wherever
    /// they are relied on numerically.
    /// </summary>
    public enum ChangeToActiveStatusResult
    {
        /// <summary>
        /// -1 has every bit set in two's complement, so a test such as (result &amp;
        /// DeviceLimitExceeded) != 0 is also true for NoResult; check for NoResult before any bit
        /// test.
        /// </summary>
        NoResult = -1,
        /// <summary>
        /// Zero is the default value of any enum, so an uninitialized result reads as
        /// NoLimitExceeded rather than NoResult.
        /// </summary>
        NoLimitExceeded = 0,
        DeviceLimitExceeded = 1,
        ServerLimitExceeded = 2,
        /// <summary>
        /// Must stay equal to DeviceLimitExceeded | ServerLimitExceeded, that is 1 | 2 = 3.
        /// </summary>
        DeviceAndServerLimitExceeded = 3
    }

    /// <summary>
    /// Service behind the computer inventory pages. It covers lists by inventory status, the edit
    /// model and its related grids, activation against licence limits, and cloud service provider
    /// lookups. Where a method takes a nullable computer id, null stands for a computer that has
    /// not been saved yet. Where it takes a ListChanges, the unsaved client-side edits are applied
    /// over the stored data before the list is returned. GetComputersForEdit turns several ids into
    /// one edit model, for editing several computers together. ActivateInventory and
    /// IsChangeToActiveWithinLicenseLimits both return a ChangeToActiveStatusResult value, so
    /// callers branch on the enum. Being IDisposable, an instance must be disposed by whoever
    /// created it.
    /// </summary>
    public interface IComputersService : ILogicService, IDisposable
    {
        /// <summary>
        /// Gets all computers
        /// </summary>
        /// <returns>IEnumerable of ComputerListModel</returns>
        IEnumerable<ComputerListModel> GetAllComputers();

        /// <summary>
        /// Gets all missing computers
        /// </summary>
        /// <returns>IEnumerable of ComputerListModel</returns>
        IEnumerable<ComputerListModel> GetAllMissingComputers();

        /// <summary>
        /// Gets all ignored computers
        /// </summary>
        /// <returns>IEnumerable of ComputerListModel</returns>
        IEnumerable<ComputerListModel> GetAllIgnoredInventory();

        /// <summary>
        /// Gets all active computers
        /// </summary>
        /// <returns>IEnumerable of ComputerListModel</returns>
        IEnumerable<ComputerListModel> GetAllActiveInventory();

        /// <summary>
        /// Gets all computers without a linked asset
        /// </summary>
        /// <returns>IEnumerable of ComputerListModel</returns>
        IEnumerable<ComputerListModel> GetAllWithoutLinkedAsset();

        /// <summary>
        /// Gets all discarded devices
        /// </summary>
        /// <returns>IEnumerable of ComputerListModel</returns>
        IEnumerable<ComputerListModel> GetAllDiscardedDevices();
        

        /// <summary>
        /// Gets all inventory issues assets
        /// </summary>
        /// <returns>IEnumerable of ComputerListModel</returns>
        IEnumerable<ComputerListModel> GetAllInventoryIssues();

        /// <summary>
        /// Gets all Archived devices
        /// </summary>
        /// <returns>IEnumerable of ComputerListModel</returns>
        IEnumerable<ComputerListModel> GetAllArchivedDevices();

        /// <summary>
        /// Get a computer by its id.
        /// </summary>
        /// <param name="computerId">Asset Id</param>
        /// <param name="type">Type of computer Virtual or Phyiscal or vop</param>
        /// <returns>Asset</returns>
        ComputerPropertiesModel GetComputerForEdit(int computerId, int? type);

        /// <summary>
        /// Gets a computers by its id.
        /// </summary>
        /// <param name="computerId">Asset Id</param>
        /// <returns>Asset</returns>
        ComputerPropertiesModel GetComputersForEdit(int[] computerId);

        /// <summary>
        /// Gets a list of the VM guests related to a host computer
        /// </summary>
        /// <param name="vmId">Computer id</param>
        /// <param name="changes">Changes to apply</param>
        /// <returns>A collection of computers</returns>
        IEnumerable<VirtualMachinesListModel> GetVirtualMachines(int? vmId, ListChanges<int> changes);

        /// <summary>
        /// Gets a list of applications for a given computer
        /// </summary>
        /// <param name="computerId">the id of the computer</param>
        /// <returns>computer applications</returns>
        IEnumerable<ComputerApplicationsListModel> GetApplications(int computerId);

        /// <summary>
        /// Gets a list of container applications for a given computer
        /// </summary>
        /// <param name="computerId">the id of the computer</param>
        /// <returns>computer applications</returns>
        IEnumerable<ComputerContainerApplicationsListModel> GetContainerApplications(int computerId);

        /// <summary>
        /// Gets a list of installer evidence for a given computer and with given changes applied
        /// </summary>
        /// <param name="computerId">the id of the computer, null for new computers</param>
        /// <param name="changes">changes made</param>
        /// <returns>a list</returns>
        IEnumerable<ComputerEvidenceInstallerListModel> GetInstallerEvidence(int? computerId, ListChanges<int, ComputerInstallerEvidenceChangesModel> changes);

        /// <summary>
        /// Gets a list of file evidence for a given computer
        /// </summary>
        /// <param name="computerId">the id of the computer, null for new computers</param>
        /// <returns>a list</returns>
        IEnumerable<ComputerEvidenceFileListModel> GetFileEvidence(int? computerId, ListChanges<int, ComputerFileEvidenceChangesModel> changes);

        /// <summary>
        /// Gets a list of wmi evidence for a given computer
        /// </summary>
        /// <param name="computerId">the id of the computer, null for new computers</param>
        /// <returns>a list</returns>
        IEnumerable<ComputerEvidenceWMIListModel> GetWMIEvidence(int? computerId, ListChanges<int, ComputerWMIEvidenceChangesModel> changes);

        /// <summary>
        /// Gets the list of VdiTemplates
        /// </summary>
        /// <param name="computerId">Computer Id</param>
        /// <returns>list of VdiTemplates</returns>
        IEnumerable<VdiTemplatesListModel> GetVdiTemplates(int computerId);

        /// <summary>
        /// Gets the list of Containers
        /// </summary>
        /// <param name="computerId">Computer Id</param>
        /// <returns>list of Containers</returns>
        IEnumerable<ComputerContainersListModel> GetContainers(int? computerId);

        /// <summary>
        /// Gets the list of ImageContainers
        /// </summary>
        /// <param name="computerId">Computer Id</param>
        /// <returns>list of ImageContainers</returns>
        IEnumerable<ComputerImageContainersListModel> GetImageContainers(int? computerId);

        /// <summary>
        /// Gets the list of computer history for the selected computer
        /// </summary>
        /// <param name="computerId">Computer Id</param>
        /// <returns>Returns IEnumerable of history</returns>
        IEnumerable<ComputerHistoryListModel> GetComputerHistory(int computerId);

        /// <summary>
        /// Saves the given computer
        /// </summary>
        /// <param name="computer">Computer to save</param>
        void SaveComputer(ComputerPropertiesModel computer);

        /// <summary>
        /// Sets up or updates the model as appropriate prior to display in the Edit UI. 
        /// </summary>
        /// <param name="computer">model to set up</param>
        /// <returns>The created asset</returns> 
        ComputerPropertiesModel SetupModelForEdit(ComputerPropertiesModel computer);

        /// <summary>
        /// Delete the computers with the given IDs.
        /// </summary>
        /// <param name="ids">IDs</param>
        int DeleteComputers(int[] ids);

        /// <summary>
        /// Search for computers for the simple search
        /// </summary>
        /// <param name="searchText">inputted search box text</param>
        /// <param name="instanceSpecific">set to true to retrieve instance numbers, too</param>
        /// <returns>Found computer names and IDs</returns>
        IEnumerable<ComputerSearchModelBase> SearchForComputers(string searchText, bool instanceSpecific, bool includeArchivedComputers = false);

        /// <summary>
        /// Search for computers for clusters
        /// </summary>
        /// <returns>Found computer names and IDs</returns>
        IEnumerable<RemoteDeviceModel> GetAllRemoteComputers();

        /// <summary>
        /// Search for computers for clusters
        /// </summary>
        /// <returns>Found computer names and IDs</returns>
        IEnumerable<VirtualDesktopModel> GetAllVirtualDevices();

        /// <summary>
        /// Search for all assets
        /// </summary>
        /// <returns>Returns assets</returns>
        IEnumerable<LinkedAssetsListModel> GetAllAssets();

        /// <summary>
        /// Search for all assets
        /// </summary>
        /// <returns>Returns assets</returns>
        IEnumerable<LinkedAssetsListModel> ComputerSearchAssets(string searchText);

        /// <summary>
        /// Return the computer licenses usage list
        /// </summary>
        /// <param name="id">Computer id whose licenses are needed to be fetched</param>
        /// <param name="changes">Update changed usage units from UI grid</param>
        /// <returns>ComputerLicenses grid model</returns>
        IEnumerable<ComputerLicensesListModel> GetLicenses(int? id, ListChanges<string, ComputerLicensesConsumptionModel> changes);

        /// <summary>
        /// Activate the Inventory
        /// </summary>
        /// <param name="ids">selected assets</param>
        /// <returns>Number of selected assets count within the license entitlement limit</returns> 
        ChangeToActiveStatusResult ActivateInventory(int[] ids);

        /// <summary>
        /// Number of Computer allowed to be change to active status
        /// </summary>
        /// <param name="ids">selected assets</param>
        /// <returns>Number of selected assets count within the license entitlement limit</returns>  
        ChangeToActiveStatusResult IsChangeToActiveWithinLicenseLimits(int[] ids);

        /// <summary>
        /// calculate the available device inventory based on current selection
        /// </summary>
        /// <returns>Device Inventory available</returns>
        int GetAvailableActiveDeviceInventory();

        /// <summary>
        /// Calculate the available server inventory based on current selection
        /// </summary>
        /// <returns>Server Inventory available</returns>
        int GetAvailableActiveServerInventory();

        /// <summary>
        /// Check if provide OS is of server type
        /// </summary>
        /// <param name="OS">OS string</param>
        /// <returns>true or false</returns>
        bool IsServerOperatingSystem(string OS);

        /// <summary>
        /// Gets the computer id with which asset is linked
        /// </summary>
        /// <param name="assetID">Asset Id</param>
        /// <returns>Computer Id which has link with given asset</returns> 
        int? GetLinkedInventoryID(int assetID);

        /// <summary>
        /// Set the computer status to ignore
        /// </summary>
        /// <param name="ids">computer Ids</param>
        /// <returns>Number of computers ignored</returns> 
        int IgnoreInventory(int[] ids);

        /// <summary>
        /// Get the Related Entity for the given Inventory Id
        /// </summary>
        /// <param name="Id">Id</param>
        /// <returns>Related Entity for the given Id.    </returns> 
        IList<KeyValuePair<int, string>> GetRelatedComputers(int Id);

        /// <summary>
        /// Takes no computer id, so it gives one setting for all virtual machines rather than an
        /// answer per machine or host.
        /// </summary>
        bool ShouldVirtualMachineFollowHost();

        /// <summary>
        /// Get the computer name by id
        /// </summary>
        /// <param name="computerId">computer id</param>
        /// <returns>computer name string</returns>
        string GetComputerNameByID(int computerId);

        /// <summary>
        /// Gets the computer type(Physical = 0, Virtual =1)
        /// </summary>
        /// <param name="computerId">computer id</param>
        /// <returns>computer type</returns>
        string GetComputerType(int computerId);

        /// <summary>
        /// Gets all Vmware ESX and VCenter type computers
        /// </summary>
        /// <returns>IEnumerable of VmwareInstallationsListModel</returns>
        IEnumerable<VmwareInstallationsListModel> GetVmwareAndVCenterComputers(string searchText);

        // SaaS Specific Computer Properties

        /// <summary>
        /// Delete a given cloud service provider
        /// </summary>
        /// <param name="cloudServiceProviderID">The ID of the service provider to delete</param>
        /// <returns>true if the provider was deleted, false if it was not (perhaps it was already deleted)</returns>
        bool CloudServiceProviderDelete(int cloudServiceProviderID);
        
        /// <summary>
        /// Rename a given cloud service provider
        /// </summary>
        /// <param name="cloudServiceProviderID">The ID of the provider being renamed</param>
        /// <param name="newName">The proposed new name</param>
        /// <returns>true if renamed, false otherwise</returns>
        bool CloudServiceProviderRename(int cloudServiceProviderID, string newName);
        
        /// <summary>
        /// Add a new cloud service provider
        /// </summary>
        /// <param name="name">The name of the new provider</param>
        /// <returns>The ID of the new provider, or null if it could not be added (perhaps there is one with the same
        /// name already)</returns>
        int? CloudServiceProviderAdd(string name);

        /// <summary>
        /// Gets all the CloudServiceProviders in the system along with the number of CloudServiceInstances each one has
        /// </summary>
        /// <returns>The set of cloud service providers</returns>
        List<CloudServiceProvider> CloudServiceProviderGetAll();

        /// <summary>
        /// Gets a cloud service from the database given its ID
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        CloudServiceProvider CloudServiceProviderGetByID(int id);

        /// <summary>
        /// Returns every instance type. There is no filter or paging argument, so the result grows
        /// with the stored set.
        /// </summary>
        List<CloudServiceInstanceType> CloudServiceInstanceTypeGetAll();
        /// <summary>
        /// Returns every region, unfiltered and unpaged, like the instance type lookup above.
        /// </summary>
        List<CloudServiceRegion> CloudServiceRegionGetAll();
        /// <summary>
        /// Returns every availability zone, unfiltered and unpaged. It takes no region id, so zones
        /// are not narrowed to a region here.
        /// </summary>
        List<AvailabilityZone> CloudServiceAvailabilityZoneGetAll();

        /// <summary>
        /// Gets all the CloudServiceInstances in the system
        /// </summary>
        /// <returns>The set of CloudServiceInstances</returns>
        IEnumerable<CloudServiceInstanceListModel> GetAllCloudServiceInstances();

        /// <summary>
        /// To check Unique Instance Id and Service Provider combination
        /// </summary>
        /// <param name="computer">ComputerPropertiesModel</param>
        /// <returns>Boolean</returns>
        bool CheckUniqueInstanceIDServiceProviderID(ComputerPropertiesModel computer);

        /// <summary>
        /// Gets the technopedia data for a given asset.
        /// </summary>
        /// <param name="technopediaId">The technopedia information</param>
        /// <returns>computer model which is fetched from technopedia</returns>
        ComputerModel GetComputerDataFromTechnopedia(string technopediaId);
    }
}
