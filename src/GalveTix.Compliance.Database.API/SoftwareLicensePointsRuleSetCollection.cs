using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of SoftwareLicensePointsRuleSet.
    /// </summary>
    public class SoftwareLicensePointsRuleSetCollection : List<SoftwareLicensePointsRuleSet>
    {
    }
}
