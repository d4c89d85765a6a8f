namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// The kinds of objects that have custom properties, by their target type ID.
    /// </summary>
    public enum CustomReportingEntityType
    {
        Contract = 5
    }
}
