using System;
using System.Collections.Generic;

namespace Welrotec.Web.Logic.Services.Devices
{
    using Welrotec.Web.Core.Models;
    using Welrotec.Web.Data.ViewModels;

    /// <summary>
    /// Service behind the device pages and their evidence grids. GetEmptyDeviceForEdit supplies a
    /// blank model for a new device, and GetDeviceForEdit loads an existing one. GetDeviceTreeModel
    /// applies unsaved ListChanges over the stored tree; with expandAll false only the head node is
    /// returned. GetVirtualProductComboboxValues returns the device model with its combo box values
    /// filled. Being IDisposable, the owner must dispose an instance.
    /// </summary>
    public interface IDevicesService : ILogicService, IDisposable
    {
        /// <summary>
        /// Gets all devices
        /// </summary>
        /// <returns>IEnumerable of DeviceListModel</returns>
        IEnumerable<DeviceListModel> GetAllDevices();

        /// <summary>
        /// Gets all unidentified devices
        /// </summary>
        /// <returns>IEnumerable of DeviceListModel</returns>
        IEnumerable<DeviceListModel> GetAllUnidentifiedDevices();

        /// <summary>
        /// Gets a device
        /// </summary>
        /// <param name="deviceId">Device Id</param>
        /// <returns>DevicePropertiesModel</returns>
        DevicePropertiesModel GetDeviceForEdit(int deviceId);

        /// <summary>
        /// Returns a collection of DeviceTreeModel objects representing the contents of the DeviceTree that relate to the device whose id is passed in or the ids which passed in list changes.
        /// </summary>
        /// <param name="changes">Changes stored in the list while the UI still hasn't been saved.</param>
        /// <param name="expandAll">whether to expand all the nodes of the tree or to just return the head node"</param>
        /// <returns>A queryable list of DeviceTreeMode objects</returns>
        IEnumerable<DeviceTreeModel> GetDeviceTreeModel(int deviceID, ListChanges<int, DeviceTreeModel> changes, bool expandAll);


        /// <summary>
        /// Gets the Discovered By details.
        /// </summary>
        /// <param name="DeviceID">The ID of the device for which to request the data</param>
        /// <returns>List of DeviceDiscoveredByDetails</returns>
        List<DeviceDiscoveredByDetails> GetDiscoveredByDetails(int DeviceID);
        
        /// <summary>
        /// Sets up or updates the model as appropriate prior to display in the Edit UI. 
        /// </summary>
        /// <returns>The created DevcieProperties containing combo box values for richtext boxes</returns>     
        DevicePropertiesModel GetEmptyDeviceForEdit();

        /// <summary>
        /// Returns no status, so a failed save can reach the caller only as an exception.
        /// </summary>
        void SaveDevice(DevicePropertiesModel device);

        /// <summary>
        /// Returns no count, unlike IComputersService.DeleteComputers, so the caller cannot tell
        /// from the call how many of the ids were removed.
        /// </summary>
        void DeleteDevices(int[] deviceIds);
        
        /// <summary>
        /// Populates the virtual product combo box values of the given device model.
        /// </summary>
        /// <param name="device">the device model</param>
        /// <returns>The device model with combo box values</returns>
        DevicePropertiesModel GetVirtualProductComboboxValues(DevicePropertiesModel device);

        /// <summary>
        /// Gets device evidence hardware
        /// </summary>
        /// <param name="deviceId">The device id</param>
        /// <returns>IEnumerable of DeviceEvidenceHardwareListModel</returns>
        IEnumerable<DeviceEvidenceHardwareListModel> GetEvidenceHardware(int deviceId);

        /// <summary>
        /// Gets device evidence software
        /// </summary>
        /// <param name="deviceId">The device Id</param>
        /// <returns>IEnumerable of DeviceEvidenceSoftwareListModel</returns>
        IEnumerable<DeviceEvidenceSoftwareListModel> GetEvidenceSoftware(int deviceId);

        /// <summary>
        /// Gets device evidence files
        /// </summary>
        /// <param name="deviceId">The device Id</param>
        /// <returns>IEnumerable of DeviceEvidenceFileListModel</returns>
        IEnumerable<DeviceEvidenceFileListModel> GetEvidenceFiles(int deviceId);

        /// <summary>
        /// Gets device evidence file data
        /// </summary>
        /// <param name="deviceId">The device Id</param>
        /// <returns>IEnumerable of DeviceEvidenceOracleListModel</returns>
        IEnumerable<DeviceEvidenceOracleListModel> GetEvidenceOracleData(int deviceId);

        /// <summary>
        /// Gets Hardware Class Details.
        /// </summary>
        /// <param name="hardwareObjectID">The hardware object ID for which to request the data.</param>
        /// <returns>Hardware Class Details.</returns>
        IEnumerable<DeviceEvidenceHardwareClassDetails> GetDeviceEvidenceHardwareClassDetails(int hardwareObjectID);
    }
}
