/*
 * Gives access to the licence rows and fetches one by its key through the session passed to the
 * base table.
 */
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The licences.
    /// </summary>
    public class SoftwareLicenseTable : TableBase<SoftwareLicense, SoftwareLicenseCollection>
    {
        public SoftwareLicenseTable(XpoSession session)
            : base(session)
        {
        }

        public SoftwareLicense GetByID(int id)
        {
            return Session.GetObjectByKey<SoftwareLicense>(id);
        }
    }
}
