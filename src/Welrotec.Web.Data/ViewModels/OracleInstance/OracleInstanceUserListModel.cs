namespace Welrotec.Web.Data.ViewModels.OracleInstance
{
    /// <summary>
    /// A user of an Oracle instance in its grid.
    /// </summary>
    public class OracleInstanceUserListModel
    {
        public int Id { get; set; }

        public int UserId { get; set; }

        public string Name { get; set; }

        public string Login { get; set; }

        public int Quantity { get; set; }
    }
}
