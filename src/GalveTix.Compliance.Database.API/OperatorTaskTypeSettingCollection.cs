using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// Task type settings of operators.
    /// </summary>
    public class OperatorTaskTypeSettingCollection : List<OperatorTaskTypeSetting>
    {
    }
}
