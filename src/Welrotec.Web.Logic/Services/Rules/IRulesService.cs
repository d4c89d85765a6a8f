using Welrotec.Web.Data.ViewModels.Beacons;
using Welrotec.Web.Data.ViewModels;
using System.Collections.Generic;
using System.Linq;

namespace Welrotec.Web.Logic.Services.Rules
{
    /// <summary>
    /// Prescribes the API contracts for the Rules service.
    /// </summary>
    public interface IRulesService : ILogicService
    {
        /// <summary>
        /// Method to get all the rules in the RuleListModel
        /// </summary>
        IEnumerable<RulesListModel> GetRulesList();

        /// <summary>
        /// Method to save the rule in the RuleEditModel
        /// </summary>
        void SaveRule(RulesEditModel rule);

        /// <summary>
        /// Method to delete the rule in the RuleEditModel
        /// </summary>
        void DeleteRule(int id);

        /// <summary>
        /// Method to get the rule Id in the RuleSettingsModel
        /// </summary>
        RuleSettingsModel GetRuleForEdit(int? id, bool isCopy);

        /// <summary>
        /// Takes the list model, not the edit model used by SaveRule.
        /// </summary>
        void UpdateRuleStatus(RulesListModel rule);

        /// <summary>
        /// Returns nothing, so any result must appear on the passed model or elsewhere.
        /// </summary>
        void SetupRuleModel(RuleSettingsModel rulessettingsmodel);

        /// <summary>
        /// Takes a rule ID alongside the name.
        /// </summary>
        bool IsRuleNameExists(string ruleName, int ruleID);
        /// <summary>
        /// Returns a bool, not a name.
        /// </summary>
        bool GetRuleName(RuleSettingsModel model);

        /// <summary>
        /// Method to get the list of rule execution status details
        /// </summary>
        IQueryable<RuleExecutionStatusDetailsModel> GetExecutionStatusDetails(int taskExecutionStatusID);
    }
}
