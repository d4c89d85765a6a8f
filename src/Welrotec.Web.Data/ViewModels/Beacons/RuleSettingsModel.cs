namespace Welrotec.Web.Data.ViewModels.Beacons
{
    /// <summary>
    /// A beacon rule with its settings, as the rule editor shows it.
    /// </summary>
    public class RuleSettingsModel
    {
        public RuleSettingsModel()
        {
            RulesModel = new RulesEditModel();
        }

        public RulesEditModel RulesModel { get; set; }
    }
}
