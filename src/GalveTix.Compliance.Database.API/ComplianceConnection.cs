using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A connection to an inventory source (a data feed) that the compliance database imports from.
    /// </summary>
    public class ComplianceConnection : DatabaseObject
    {
        [Key(true)]
        public int ComplianceConnectionID { get; set; }

        /// <summary>
        /// The kind of connection, such as "GalveTix" for the inventory manager's database.
        /// </summary>
        public string ConnectionType { get; set; }

        public string ConnectionString { get; set; }
    }
}
