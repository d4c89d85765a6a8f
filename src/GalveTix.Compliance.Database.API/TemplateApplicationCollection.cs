using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of templates of the application library.
    /// </summary>
    public class TemplateApplicationCollection : List<TemplateApplication>
    {
    }
}
