using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of ComplianceSearchFolder.
    /// </summary>
    public class ComplianceSearchFolderCollection : List<ComplianceSearchFolder>
    {
    }
}
