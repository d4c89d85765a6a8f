namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// Part of OracleInstanceUserModel: primary key.
    /// </summary>
    public class OracleInstanceUserModel_PrimaryKey
    {
        public int InstanceID { get; set; }

        public int LicenseUserID { get; set; }
    }
}
