namespace Welrotec.Web.Data.ViewModels.SystemHealth
{
    /// <summary>
    /// The import resolver errors widget of the system health page: how many issues the imports left unresolved.
    /// </summary>
    public class ImportResolverErrorWidgetModel
    {
        public int ErrorCount { get; set; }
    }
}
