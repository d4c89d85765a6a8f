namespace GalveTix.Compliance.Logic.Core.API
{
    /// <summary>
    /// How a licence's keys are matched.
    /// </summary>
    public enum LicenseRuleTypeEnum
    {
        SingleKey = 1,

        MultipleKeys,

        MatchingKeys
    }
}
