using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using GalveTix.Implementation.Configuring.ConfApi;
using Welrotec.Web.Core.Persistence;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A beacon target as it is edited: its filters and mapped devices, sites and subnets, and the policy properties it sets.
    /// </summary>
    public class TargetsEditModel : IEditObject
    {
        public TargetsEditModel()
        {
            DynamicTargetsSectionList = new List<DynamicTargetsSection>();
        }

        [Key]
        public int TargetId { get; set; }

        public string TargetName { get; set; }

        public string TargetDesc { get; set; }

        public List<DynamicTargetsSection> DynamicTargetsSectionList { get; set; }

        [Beacon("BTargetAllowAgentDeployment")]
        public bool AllowAgentDeployment { get; set; }

        [Beacon("BTargetAllowAdoption")]
        public bool AllowAdoption { get; set; }
    }
}
