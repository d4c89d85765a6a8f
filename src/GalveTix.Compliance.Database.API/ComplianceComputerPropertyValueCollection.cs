using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The custom property values of a computer that a save writes.
    /// </summary>
    public class ComplianceComputerPropertyValueCollection : List<ComplianceComputerPropertyValue>
    {
    }
}
