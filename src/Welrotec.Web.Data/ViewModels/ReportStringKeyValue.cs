namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A chosen entry of a report's search parameter, as the page posts it: its key and its text.
    /// </summary>
    public class ReportStringKeyValue
    {
        public string Key { get; set; }

        public string Value { get; set; }
    }
}
