using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A SAP system or SAP application known to the compliance database.
    /// </summary>
    public class SAPSystem : DatabaseObject
    {
        [Key(true)]
        public int SAPSystemID { get; set; }

        public string Name { get; set; }

        public int SAPSystemTypeID { get; set; }
    }
}
