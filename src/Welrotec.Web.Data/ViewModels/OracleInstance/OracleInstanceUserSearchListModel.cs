namespace Welrotec.Web.Data.ViewModels.OracleInstance
{
    /// <summary>
    /// A user account that can be added to an Oracle instance.
    /// </summary>
    public class OracleInstanceUserSearchListModel
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string Login { get; set; }

        /// <summary>
        /// The number of instances the user is a user of.
        /// </summary>
        public int Instances { get; set; }
    }
}
