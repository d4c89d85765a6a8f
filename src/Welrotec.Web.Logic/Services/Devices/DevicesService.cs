/*
 * Serves device screens by reading device lists, trees and discovery details from the main
 * session, and hands load, save and delete of device property models to the injected persistence
 * strategy. Evidence rows are read from a separate inventory database session. That session is
 * created lazily, only when devices with inventory IDs are deleted or when evidence is read for a
 * device. Deletion runs in one transaction on the main session: each device is removed through the
 * strategy, and then the matching inventory computers are removed before the commit.
 */
using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Core.Persistence;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Logic.Persistence;
using GalveTix.Compliance.Database.API;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Welrotec.Web.Logic.Services.Devices
{
    public class DevicesService : LogicServiceBase<IDevicesService>, IDevicesService
    {
        DevicePersistenceStrategy m_persistence;
        /// <summary>
        /// Wrapped in Lazy, so calls that never touch evidence or inventory deletes never create
        /// the inventory session; reading Value creates it on first use.
        /// </summary>
        private Lazy<IInventoryDatabaseSession> m_imSession;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="databaseLayer">Compliance database layer.</param>
        /// <param name="persistence">A persistence helper strategy for all devices operations regarding Welrotec.Web.Data.ViewModels.</param>
        /// <param name="imSession">A database session for the Inventory Database.</param>
        public DevicesService(IComplianceDatabaseLayer databaseLayer, DevicePersistenceStrategy persistence, Lazy<IInventoryDatabaseSession> imSession)
            : base(databaseLayer)
        {
            Ensure.ArgumentNotNull("persistence", persistence);
            Ensure.ArgumentNotNull("imSession", imSession);

            m_persistence = persistence;
            m_imSession = imSession;
        }

        public IEnumerable<DeviceListModel> GetAllDevices()
        {
            var devices = Session.Query<DeviceListModel>();
            return devices;
        }

        public IEnumerable<DeviceListModel> GetAllUnidentifiedDevices()
        {
            // Returned without being enumerated, so the null-Site filter runs only when the caller
            // iterates.
            var query = Session.Query<DeviceListModel>();
            var model = from d in query
                            where d.Site == null
                            select d;

            return model;
        }

        public DevicePropertiesModel GetDeviceForEdit(int deviceId)
        {
            DevicePropertiesModel model = m_persistence.Load(deviceId);
            return model;
        }

        public List<DeviceDiscoveredByDetails> GetDiscoveredByDetails(int DeviceID)
        {
            // ToList runs the query at once, so an unknown ID gives an empty list, not null.
            List<DeviceDiscoveredByDetails> discoveredbydetails = Session.Query<DeviceDiscoveredByDetails>().Where(m => m.DeviceID == DeviceID).ToList();
            return discoveredbydetails;
        }

        public IEnumerable<DeviceTreeModel> GetDeviceTreeModel(int deviceID, ListChanges<int, DeviceTreeModel> changes, bool expandAll = false)
        {
            var treeDeviceModel = new GridQueryable<DeviceTreeModel>(
                                         Session.Query<DeviceTreeModel>(),
                                         (wrapper, queryable) =>
                                         {
                                             var expandedIdsList = wrapper.ExpandedIds != null ? wrapper.ExpandedIds.Cast<string>() : new List<string>();
                                             var expandedIdsXml = Conversion.ToXml(expandedIdsList);

                                             // Changes are turned into a string with ToString, and
                                             // with no changes the third function argument is null
                                             // rather than an empty XML value.
                                             var changesXml = changes != null ? changes.ToString() : null;

                                             // The last argument is true when expandAll is set or
                                             // the grid is not in tree mode, so expandAll false in
                                             // tree mode gives false.
                                             Session.OverrideTableName<DeviceTreeModel>(
                                                 "dbo.Tree_DeviceTreeModel({0}, {1}, {2}, {3})",
                                                 deviceID,
                                                 new GalveTix.Database.Xpo.XpoXmlValue(expandedIdsXml),
                                                 changesXml != null ? new GalveTix.Database.Xpo.XpoXmlValue(changesXml) : null,
                                                 expandAll || !wrapper.IsTree
                                             );

                                             return queryable;
                                         },
                                         null);

            return treeDeviceModel;
        }

        public DevicePropertiesModel GetEmptyDeviceForEdit()
        {
            DevicePropertiesModel model = m_persistence.LoadEmpty();
            return model;
        }

        public void SaveDevice(DevicePropertiesModel device)
        {
            m_persistence.Save(device);
        }

        public void DeleteDevices(int[] deviceIDs)
        {
            // Commit happens only at the end of this block, so an exception in any step skips it.
            using (var sessionDbTransaction = Session.DoTransaction(IsolationLevel.Unspecified))
            {
                // Inventory IDs are looked up before any device is deleted, and the array can be
                // shorter than deviceIDs when some devices have none.
                int[] ids = m_persistence.GetExternalIDs(deviceIDs);

                foreach (int deviceID in deviceIDs)
                {
                    m_persistence.Delete(deviceID);
                }

                // Delete the computer in evvodormanagerimpl too, if we manage to load an inventory computer ID.
                // There are cases where we will not be able to load it (eg. where the computer was imported from discovery rather than inventory)
                if (ids.Length > 0)
                {
                    // All inventory IDs go to the procedure as one formatted list in a single
                    // call, before the main commit, so a failure here leaves the main deletes
                    // uncommitted.
                    m_imSession.Value.Session.ExecuteProcedure("DeleteComputerByIds", MultiEditHelper.FormatListOfIDs(ids));
                }

                Session.ExplicitCommitTransaction();
            }
        }

        public DevicePropertiesModel GetVirtualProductComboboxValues(DevicePropertiesModel device)
        {
            return m_persistence.LoadComboboxValues(device);
        }

        public IEnumerable<DeviceEvidenceHardwareListModel> GetEvidenceHardware(int deviceId)
        {
            // An ID of 0 returns an empty sequence without creating the inventory session; any
            // other ID gives a deferred query matched on ComputerId.
            if (deviceId != 0)
            {
                return m_imSession.Value.Session.Query<DeviceEvidenceHardwareListModel>().Where(device => device.ComputerId == deviceId);
            }
            else
            {
                return Enumerable.Empty<DeviceEvidenceHardwareListModel>();
            }
        }

        public IEnumerable<DeviceEvidenceSoftwareListModel> GetEvidenceSoftware(int deviceId)
        {
            // Same zero guard as the hardware evidence.
            if (deviceId != 0)
            {
                return m_imSession.Value.Session.Query<DeviceEvidenceSoftwareListModel>().Where(device => device.ComputerId == deviceId);
            }
            else
            {
                return Enumerable.Empty<DeviceEvidenceSoftwareListModel>();
            }
        }

        public IEnumerable<DeviceEvidenceFileListModel> GetEvidenceFiles(int deviceId)
        {
            // Same zero guard, so an unsaved device with ID 0 never reaches the inventory
            // database.
            if (deviceId != 0)
            {
                return m_imSession.Value.Session.Query<DeviceEvidenceFileListModel>().Where(device => device.ComputerId == deviceId);
            }
            else
            {
                return Enumerable.Empty<DeviceEvidenceFileListModel>();
            }
        }

        public IEnumerable<DeviceEvidenceOracleListModel> GetEvidenceOracleData(int deviceId)
        {
            if (deviceId != 0)
            {
                return m_imSession.Value.Session.Query<DeviceEvidenceOracleListModel>().Where(device => device.ComputerId == deviceId);
            }
            else
            {
                return Enumerable.Empty<DeviceEvidenceOracleListModel>();
            }
        }

        public IEnumerable<DeviceEvidenceHardwareClassDetails> GetDeviceEvidenceHardwareClassDetails(int hardwareObjectID)
        {
            // There is no zero guard here, so each call creates the inventory session if it does
            // not exist yet.
            return m_imSession.Value.Session.Query<DeviceEvidenceHardwareClassDetails>().Where(device => device.HardwareObjectID == hardwareObjectID);
        }
    }
}
