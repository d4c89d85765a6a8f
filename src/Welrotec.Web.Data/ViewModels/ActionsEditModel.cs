/*
 * Holds a beacon action's edit values. Each property tagged with the Beacon attribute carries the
 * name of a policy property, while untagged ones such as ActionName, IsBuiltin or the two
 * GatherVMwareInventory variants carry none. ActionId has the DataAnnotations Key attribute, the
 * marker that SimplePersistenceStrategy looks for by reflection when it copies a saved row's key
 * back into a model.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using GalveTix.Implementation.Configuring.ConfApi;
using Welrotec.Web.Core.Persistence;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A beacon action as it is edited: its name and the policy properties it sets, each held by the property marked with its name.
    /// </summary>
    public class ActionsEditModel : IEditObject
    {
        [Key]
        public int ActionId { get; set; }

        public string ActionName { get; set; }

        public string ActionDesc { get; set; }

        public bool IsBuiltin { get; set; }

        public bool VMwarePurlBlade { get; set; }

        /// <summary>
        /// The port lists are null until set, because no constructor creates them.
        /// </summary>
        [Beacon("BDiscoveryOptionsScanPortsList")]
        public List<Port> PingSweepPorts { get; set; }

        [Beacon("BDiscoveryOptionsOraclePortsList")]
        public List<Port> OraclePorts { get; set; }

        [Beacon("BDiscoveryOptionsSQLPortsList")]
        public List<Port> SQLPorts { get; set; }

        [Beacon("BDiscoveryOptionsV12NPortsList")]
        public List<Port> VMWarePorts { get; set; }

        [Beacon("BDiscoveryOptionsOracleVMPortsList")]
        public List<Port> OracleVMPorts { get; set; }

        [Beacon("BDiscoveryOptionsActionType")]
        public int ActionType { get; set; }

        [Beacon("BDiscoveryOptionsGatherVMwareInventory")]
        public bool GatherVMwareInventory { get; set; }

        /// <summary>
        /// This flag and the next carry no Beacon name, so neither is tied directly to a policy
        /// property.
        /// </summary>
        public bool GatherVMwareInventoryWithVMwareBlade { get; set; }

        public bool GatherVMwareInventoryWithoutVMwareBlade { get; set; }

        [Beacon("BAdoptionPerformAdoption")]
        public int PerformAdoption { get; set; }

        [Beacon("CUsageAgentDisabled")]
        public int UsageAgentEnabled { get; set; }

        [Beacon("CTrackerCALInventory")]
        public int CALInventory { get; set; }
    }
}
