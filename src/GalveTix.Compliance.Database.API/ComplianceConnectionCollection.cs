using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of ComplianceConnection.
    /// </summary>
    public class ComplianceConnectionCollection : List<ComplianceConnection>
    {
    }
}
