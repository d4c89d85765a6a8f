using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// An Oracle database instance on a computer.
    /// </summary>
    public class Instance : DatabaseObject
    {
        [Key(true)]
        public int InstanceID { get; set; }

        public int ComplianceComputerID { get; set; }

        public string InstanceName { get; set; }

        /// <summary>
        /// The kind of instance: 4 an Oracle EBS server instance, 5 an Oracle EBS application.
        /// </summary>
        public int InstanceTypeID { get; set; }

        /// <summary>
        /// The application (software title) the instance is of.
        /// </summary>
        public int SoftwareTitleID { get; set; }

        /// <summary>
        /// The instance this one belongs to (the EBS server instance of an EBS application); 0 where none.
        /// </summary>
        public int ParentInstanceID { get; set; }

        public bool IsParentInstanceIDNull
        {
            get { return ParentInstanceID == 0; }
        }

        public string InstallationPath { get; set; }

        public string BusinessApplicationName { get; set; }

        public int? InstanceEnvironmentID { get; set; }

        public int? InstanceRoleID { get; set; }

        public bool IsLicensable { get; set; }

        public DateTime? InventoryDate { get; set; }

        /// <summary>
        /// The Oracle Enterprise Manager agent instance that reported this instance, where one did.
        /// </summary>
        public int? EnterpriseManagerInstanceID { get; set; }
    }
}
