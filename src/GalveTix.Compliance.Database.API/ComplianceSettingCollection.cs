using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of ComplianceSetting.
    /// </summary>
    public class ComplianceSettingCollection : List<ComplianceSetting>
    {
    }
}
