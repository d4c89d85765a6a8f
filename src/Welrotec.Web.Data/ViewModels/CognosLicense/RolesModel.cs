namespace Welrotec.Web.Data.ViewModels.CognosLicense
{
    /// <summary>
    /// A role in the roles grid, with the number of accounts that have it.
    /// </summary>
    public class RolesModel
    {
        public int RoleID { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public bool IsBuiltIn { get; set; }

        public int OperatorCount { get; set; }
    }
}
