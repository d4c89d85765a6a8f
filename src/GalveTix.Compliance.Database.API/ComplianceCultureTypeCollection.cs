using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// Languages of the user interface.
    /// </summary>
    public class ComplianceCultureTypeCollection : List<ComplianceCultureType>
    {
    }
}
