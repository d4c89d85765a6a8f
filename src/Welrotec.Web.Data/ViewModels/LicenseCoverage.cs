namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A row of a dashboard widget's figures.
    /// </summary>
    public class LicenseCoverage
    {
        public string Name { get; set; }

        public int Count { get; set; }
    }
}
