namespace Welrotec.Web.Data.ViewModels.SystemHealth
{
    /// <summary>
    /// An issue that an import left unresolved, with the connection that imported it.
    /// </summary>
    public class ImportResolverErrorModel
    {
        public int ImportValidationIssueID { get; set; }

        public int ComplianceConnectionID { get; set; }

        public string ConnectionName { get; set; }

        public string Issue { get; set; }
    }
}
