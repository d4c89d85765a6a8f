using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// Custom property values of licences.
    /// </summary>
    public class SoftwareLicensePropertyValueCollection : List<SoftwareLicensePropertyValue>
    {
    }
}
