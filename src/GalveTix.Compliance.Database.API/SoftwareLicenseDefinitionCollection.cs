using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of SoftwareLicenseDefinition.
    /// </summary>
    public class SoftwareLicenseDefinitionCollection : List<SoftwareLicenseDefinition>
    {
    }
}
