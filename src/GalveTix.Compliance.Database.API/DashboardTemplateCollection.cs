using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of DashboardTemplate.
    /// </summary>
    public class DashboardTemplateCollection : List<DashboardTemplate>
    {
    }
}
