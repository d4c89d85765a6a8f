using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The custom property values of a vendor that a save writes.
    /// </summary>
    public class VendorPropertyValueCollection : List<VendorPropertyValue>
    {
    }
}
