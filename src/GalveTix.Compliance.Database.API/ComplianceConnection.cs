using System;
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

        /// <summary>
        /// The inventory source that the connection reads, such as "Welrotec SaaS Manager".
        /// </summary>
        public string SourceType { get; set; }

        public bool Enabled { get; set; }

        /// <summary>
        /// Whether a connection is the inventory manager's own: the local connection to its database, which the
        /// product creates and keeps itself.
        /// </summary>
        public static bool IsIMConnection(bool isRemote, string connectionName, string sourceType)
        {
            return !isRemote && String.Equals(sourceType, "GalveTix", StringComparison.OrdinalIgnoreCase);
        }
    }
}
