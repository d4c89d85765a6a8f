using System;
using System.Collections.Generic;
using GalveTix.Compliance.Database.API;

namespace GalveTix.Compliance.Logic.Core.API
{
    /// <summary>
    /// The properties of an Oracle instance, as the core logic loads and saves them: the instance's row, its
    /// computer and application, the environments and roles it may have, its users and its options. The
    /// instance's own properties read and write its row; the user and option lists hold the edit's changes.
    /// </summary>
    public class InstancePropertyAdapter
    {
        public InstancePropertyAdapter(Instance instance)
        {
            Instance = instance;
            EnvironmentCollection = new List<NameIDInfoI18N>();
            RoleCollection = new List<NameIDInfoI18N>();
            UserList = new InstanceUserInfoCollection();
            ComponentList = new InstanceComponentsInfoCollection();
        }

        /// <summary>
        /// The instance's row.
        /// </summary>
        public Instance Instance { get; private set; }

        public int InstanceID
        {
            get { return Instance.InstanceID; }
        }

        public int InstanceTypeID
        {
            get { return Instance.InstanceTypeID; }
        }

        public string InstanceName
        {
            get { return Instance.InstanceName; }
            set { Instance.InstanceName = value; }
        }

        public string BusinessAppName
        {
            get { return Instance.BusinessApplicationName; }
            set { Instance.BusinessApplicationName = value; }
        }

        public string InstallationPath
        {
            get { return Instance.InstallationPath; }
            set { Instance.InstallationPath = value; }
        }

        public bool IsLicensable
        {
            get { return Instance.IsLicensable; }
            set { Instance.IsLicensable = value; }
        }

        public DateTime? InventoryDate
        {
            get { return Instance.InventoryDate; }
        }

        public int? EnterpriseManagerInstanceID
        {
            get { return Instance.EnterpriseManagerInstanceID; }
        }

        /// <summary>
        /// The name of the computer the instance runs on.
        /// </summary>
        public string ComputerName { get; set; }

        /// <summary>
        /// The application the instance is of, where it is known.
        /// </summary>
        public SoftwareTitle InstanceApplication { get; set; }

        public string AppName
        {
            get { return InstanceApplication == null ? null : InstanceApplication.FullName; }
        }

        public int EnvironmentID
        {
            get { return Instance.InstanceEnvironmentID ?? 0; }
        }

        /// <summary>
        /// The environments an instance may serve.
        /// </summary>
        public IList<NameIDInfoI18N> EnvironmentCollection { get; set; }

        /// <summary>
        /// Sets the environment by its ID; 0 takes it away.
        /// </summary>
        public NameIDInfoI18N Environment
        {
            set { Instance.InstanceEnvironmentID = value == null || value.ID == 0 ? (int?)null : value.ID; }
        }

        public int RoleID
        {
            get { return Instance.InstanceRoleID ?? 0; }
        }

        /// <summary>
        /// The roles an instance may have.
        /// </summary>
        public IList<NameIDInfoI18N> RoleCollection { get; set; }

        /// <summary>
        /// Sets the role by its ID; 0 takes it away.
        /// </summary>
        public NameIDInfoI18N Role
        {
            set { Instance.InstanceRoleID = value == null || value.ID == 0 ? (int?)null : value.ID; }
        }

        /// <summary>
        /// The instance's users; before a save, the users the edit added, changed or removed.
        /// </summary>
        public InstanceUserInfoCollection UserList { get; set; }

        /// <summary>
        /// The instance's options; before a save, the options the edit changed.
        /// </summary>
        public InstanceComponentsInfoCollection ComponentList { get; set; }
    }
}
