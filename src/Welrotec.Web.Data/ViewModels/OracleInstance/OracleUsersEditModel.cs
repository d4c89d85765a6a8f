namespace Welrotec.Web.Data.ViewModels.OracleInstance
{
    /// <summary>
    /// A user of an Oracle instance as its edit adds, changes or removes it.
    /// </summary>
    public class OracleUsersEditModel
    {
        public int UserId { get; set; }

        public string Name { get; set; }

        public int Quantity { get; set; }
    }
}
