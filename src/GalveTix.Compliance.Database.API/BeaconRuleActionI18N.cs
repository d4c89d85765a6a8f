namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A beacon action with its name in the operator's language.
    /// </summary>
    public class BeaconRuleActionI18N
    {
        public int BeaconRuleActionID { get; set; }

        public string Name { get; set; }
    }
}
