using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of SoftwareLicensePointsRule.
    /// </summary>
    public class SoftwareLicensePointsRuleCollection : List<SoftwareLicensePointsRule>
    {
    }
}
