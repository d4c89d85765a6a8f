using System.Configuration;

namespace Welrotec.Web.Core
{
    /// <summary>
    /// The connection strings of the databases that the application reads besides the compliance database.
    /// </summary>
    public static class DatabaseConnectionHelper
    {
        /// <summary>
        /// The name of the inventory manager database's connection string in the configuration.
        /// </summary>
        public const string IMConnectionStringName = "InventoryManager";

        /// <summary>
        /// The connection string of the inventory manager's database; null where none is configured.
        /// </summary>
        public static string GetIMConnectionString()
        {
            ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings[IMConnectionStringName];
            return settings != null ? settings.ConnectionString : null;
        }

        /// <summary>
        /// The name of the compliance database's connection string in the configuration.
        /// </summary>
        public const string ConnectionStringName = "ComplianceDatabase";

        /// <summary>
        /// The name of the FlexNet Manager Platform data warehouse's connection string in the configuration.
        /// </summary>
        public const string FNMPDatawarehouseConnectionStringName = "FNMPDataWarehouse";

        /// <summary>
        /// The connection string of the compliance database; null where none is configured.
        /// </summary>
        public static string GetConnectionString()
        {
            ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings[ConnectionStringName];
            return settings != null ? settings.ConnectionString : null;
        }

        /// <summary>
        /// The connection string of the FlexNet Manager Platform data warehouse; null where none is configured.
        /// </summary>
        public static string GetFNMPDatawarehouseConnectionString()
        {
            ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings[FNMPDatawarehouseConnectionStringName];
            return settings != null ? settings.ConnectionString : null;
        }
    }
}
