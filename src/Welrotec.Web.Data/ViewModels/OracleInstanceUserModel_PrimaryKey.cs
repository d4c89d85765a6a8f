namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// The key of an Oracle instance user: the user and the instance.
    /// </summary>
    public class OracleInstanceUserModel_PrimaryKey
    {
        public int InstanceID { get; set; }

        public int LicenseUserID { get; set; }
    }
}
