using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of TemplateUsageRight.
    /// </summary>
    public class TemplateUsageRightCollection : List<TemplateUsageRight>
    {
    }
}
