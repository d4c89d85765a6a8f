using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of MasterConfigurationFileSelection.
    /// </summary>
    public class MasterConfigurationFileSelectionCollection : List<MasterConfigurationFileSelection>
    {
    }
}
