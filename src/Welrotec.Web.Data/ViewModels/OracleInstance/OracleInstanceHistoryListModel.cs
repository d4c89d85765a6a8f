namespace Welrotec.Web.Data.ViewModels.OracleInstance
{
    /// <summary>
    /// A history entry of an Oracle instance.
    /// </summary>
    public class OracleInstanceHistoryListModel : ComplianceHistoryI18N
    {
        public int InstanceID { get; set; }
    }
}
