namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A feature as an account has it: allowed or not, through which roles and in which enterprise scope.
    /// </summary>
    public class AccessFeatureView
    {
        public string Name { get; set; }

        public string DisplayName { get; set; }

        public string GroupName { get; set; }

        public bool IsAllowed { get; set; }

        public string Role { get; set; }

        public string EnterpriseScope { get; set; }
    }
}
