using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of UIItemTargetSubType.
    /// </summary>
    public class UIItemTargetSubTypeCollection : List<UIItemTargetSubType>
    {
    }
}
