using System.Configuration;

namespace Welrotec.Web.Core
{
    /// <summary>
    /// The connection strings of the databases beside the compliance database.
    /// </summary>
    public static class DatabaseConnectionHelper
    {
        /// <summary>
        /// The connection string of the inventory manager's database ("IMDatabase"), or null where none is configured.
        /// </summary>
        public static string GetIMConnectionString()
        {
            ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings["IMDatabase"];
            return settings == null ? null : settings.ConnectionString;
        }
    }
}
