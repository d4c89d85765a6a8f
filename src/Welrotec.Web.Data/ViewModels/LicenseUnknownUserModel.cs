namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// How many users a licence counts that the inventory does not know.
    /// </summary>
    public class LicenseUnknownUserModel
    {
        public int UnknownUsersCount { get; set; }
    }
}
