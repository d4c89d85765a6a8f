using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels.Reports;
using System;
using System.Collections.Generic;

namespace Welrotec.Web.Logic.Services.CALUsageInventory
{
    /// <summary>
    /// Read-only lookups behind the CAL usage inventory pages. Accessing users, devices, evidence
    /// and servers are each filtered by free search text, and access evidence can also be listed
    /// for one software title. No method here writes data. Being IDisposable, an instance must be
    /// disposed by its owner once the lookups are done.
    /// </summary>
    public interface ICALUsageInventoryService : ILogicService, IDisposable
    {
        /// <summary>
        /// Gets accessing user to enterprise server list
        /// </summary>
        /// <param name="searchText">string contains search text for the user search</param>
        /// <returns>IEnumerable of accessing user list</returns>
        IEnumerable<CALAccessingUserList> GetCALUsageInventoryAccessingUserList(string searchText);

        /// <summary>
        /// Gets accessing device to enterprise server list
        /// </summary>
        /// <param name="searchText">string contains search text for the device search</param>
        /// <returns>IEnumerable of accessing device list</returns>
        IEnumerable<CALAccessingDeviceList> GetCALUsageInventoryAccessingDeviceList(string searchText);

        /// <summary>
        /// Gets accessing evidence of enterprise server list
        /// </summary>
        /// <param name="searchText">string contains search text for the evidence search</param>
        /// <returns>IEnumerable of accessing evidence list</returns>
        IEnumerable<CALAccessEvidenceList> GetCALUsageInventoryAccessingEvidenceList(string searchText);

        /// <summary>
        /// Gets enterprise server list
        /// </summary>
        /// <param name="searchText">string contains search text for the server search</param>
        /// <returns>IEnumerable of enterprise server list</returns>
        IEnumerable<CALServerList> GetCALUsageInventoryServerList(string searchText);

        /// <summary>
        /// Gets access evindences linked to the software title
        /// </summary>
        /// <param name="softwareTitleId">softwareTitleId of the software title</param>
        /// <returns>StringKeyValueSetCollection instance</returns>
        StringKeyValueSetCollection GetAccessEvindecesLinkedToSoftwareTitle(int softwareTitleId);
    }
}
