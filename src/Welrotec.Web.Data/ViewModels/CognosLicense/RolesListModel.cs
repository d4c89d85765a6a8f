namespace Welrotec.Web.Data.ViewModels.CognosLicense
{
    /// <summary>
    /// A role in the list of roles.
    /// </summary>
    public class RolesListModel
    {
        public int RoleID { get; set; }

        public string Name { get; set; }
    }
}
