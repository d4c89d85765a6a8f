using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// Settings of operators.
    /// </summary>
    public class OperatorTenantSettingCollection : List<OperatorTenantSetting>
    {
    }
}
