using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The language of the user interface for the signed-in operator.
    /// </summary>
    public class CurrentCultureTypeCollection : List<CurrentCultureType>
    {
    }
}
