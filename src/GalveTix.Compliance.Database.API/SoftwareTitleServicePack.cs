using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A service pack of a version of a product, with the date its support ends.
    /// </summary>
    public class SoftwareTitleServicePack : DatabaseObject
    {
        [Key(true)]
        public int SoftwareTitleServicePackID { get; set; }

        public int SoftwareTitleVersionID { get; set; }

        public string ServicePackName { get; set; }

        public DateTime? EndOfSupportDate { get; set; }
    }
}
