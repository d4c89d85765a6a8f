namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A record that a business import rejected, and why.
    /// </summary>
    public class BusinessImportRejectedRecordModel
    {
        public int RejectedRecordID { get; set; }

        public string ObjectName { get; set; }

        public string RecordDescription { get; set; }

        public string Reason { get; set; }
    }
}
