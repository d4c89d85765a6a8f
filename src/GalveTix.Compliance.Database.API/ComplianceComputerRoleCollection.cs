using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of ComplianceComputerRole.
    /// </summary>
    public class ComplianceComputerRoleCollection : List<ComplianceComputerRole>
    {
    }
}
