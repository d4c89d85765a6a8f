namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A beacon rule with its name in the operator's language.
    /// </summary>
    public class BeaconRuleI18N
    {
        public int BeaconRuleID { get; set; }

        public string RuleName { get; set; }
    }
}
