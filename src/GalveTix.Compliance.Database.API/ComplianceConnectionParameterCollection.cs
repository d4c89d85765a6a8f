using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of ComplianceConnectionParameter.
    /// </summary>
    public class ComplianceConnectionParameterCollection : List<ComplianceConnectionParameter>
    {
    }
}
