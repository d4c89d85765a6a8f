namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A role of an edited account.
    /// </summary>
    public class AccountRoles
    {
        public int? RoleID { get; set; }
    }
}
