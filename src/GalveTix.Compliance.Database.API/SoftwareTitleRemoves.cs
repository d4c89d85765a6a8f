using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// An application whose installation removes another one, as when an upgrade replaces the version before it.
    /// </summary>
    public class SoftwareTitleRemoves : DatabaseObject
    {
        [Key(true)]
        public int SoftwareTitleRemovesID { get; set; }

        public int SoftwareTitleID { get; set; }

        public int RemovedSoftwareTitleID { get; set; }
    }
}
