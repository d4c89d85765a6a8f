using System.ComponentModel.DataAnnotations;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Core.Persistence;

namespace Welrotec.Web.Data.ViewModels.Beacons
{
    /// <summary>
    /// A beacon rule as it is edited: its targets, action, status (0 enabled, 1 disabled) and schedule.
    /// </summary>
    public class RulesEditModel : IEditObject
    {
        public RulesEditModel()
        {
            Initialize();
        }

        [Key]
        public int RuleID { get; set; }

        public string RuleName { get; set; }

        public string[] TargetName { get; set; }

        public string ActionName { get; set; }

        public StringWithKey<int> StatusVal { get; set; }

        public SchedulesEditModel ScheduleDetails { get; set; }

        /// <summary>
        /// Sets the rule's status, targets and schedule to their empty state.
        /// </summary>
        public void Initialize()
        {
            StatusVal = new StringWithKey<int>(0);
            TargetName = new string[0];
            ScheduleDetails = new SchedulesEditModel();
        }
    }
}
