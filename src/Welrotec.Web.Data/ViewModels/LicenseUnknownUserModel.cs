namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// -
    /// </summary>
    public class LicenseUnknownUserModel
    {
        public int UnknownUsersCount { get; set; }
    }
}
