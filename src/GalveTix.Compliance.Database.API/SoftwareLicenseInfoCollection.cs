/*
 * A plain list of licence rows; the second constructor copies the given sequence's items into the
 * new list, keeping their order.
 */
using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// Licences related to an object.
    /// </summary>
    public class SoftwareLicenseInfoCollection : List<SoftwareLicenseInfo>
    {
        public SoftwareLicenseInfoCollection()
        {
        }

        public SoftwareLicenseInfoCollection(IEnumerable<SoftwareLicenseInfo> licenses)
            : base(licenses)
        {
        }
    }
}
