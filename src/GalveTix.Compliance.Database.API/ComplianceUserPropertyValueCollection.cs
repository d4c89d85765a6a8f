using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The custom property values of a user that a save writes.
    /// </summary>
    public class ComplianceUserPropertyValueCollection : List<ComplianceUserPropertyValue>
    {
    }
}
