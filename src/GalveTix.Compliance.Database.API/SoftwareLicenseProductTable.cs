/*
 * Lists the products of one licence, filtering on the licence ID through the session given to the
 * base table and collecting the matches in the table's collection type.
 */
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The products that licences cover.
    /// </summary>
    public class SoftwareLicenseProductTable : TableBase<SoftwareLicenseProduct, SoftwareLicenseProductCollection>
    {
        public SoftwareLicenseProductTable(XpoSession session)
            : base(session)
        {
        }

        public SoftwareLicenseProductCollection GetAllBySoftwareLicenseID(int softwareLicenseID)
        {
            return Collect(Session.Query<SoftwareLicenseProduct>().Where(r => r.SoftwareLicenseID == softwareLicenseID));
        }
    }
}
