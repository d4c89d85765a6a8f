namespace Welrotec.Web.Data.ViewModels.OracleInstance
{
    /// <summary>
    /// A version of the Oracle database.
    /// </summary>
    public class OracleDbVersion
    {
        public int VersionID { get; set; }

        public string VersionName { get; set; }
    }
}
