using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of AvailablePackage.
    /// </summary>
    public class AvailablePackageCollection : List<AvailablePackage>
    {
    }
}
