namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A version of a product, as the version drop-downs offer it.
    /// </summary>
    public class ApplicationVersion
    {
        public int ApplicationId { get; set; }

        public int VersionId { get; set; }

        public string VersionName { get; set; }

        public double VersionWeight { get; set; }

        public int PublisherId { get; set; }

        public bool IsLocal { get; set; }
    }
}
