namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// What a business import did with one kind of object: how many records it processed and how many it rejected.
    /// </summary>
    public class BusinessImportObjectResult
    {
        public string ObjectName { get; set; }

        public int ProcessedCount { get; set; }

        public int RejectedCount { get; set; }
    }
}
