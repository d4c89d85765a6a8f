namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The resource names of the built-in groups (GroupEx.NameResourceName).
    /// </summary>
    public static class StockLocationResource
    {
        /// <summary>
        /// The resource name of the administrator role.
        /// </summary>
        public static string AdministratorRole
        {
            get { return "AdministratorRole"; }
        }
    }
}
