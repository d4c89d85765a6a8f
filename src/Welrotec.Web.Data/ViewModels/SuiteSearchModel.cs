namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// An application that may be made evidence of a suite or a member of one.
    /// </summary>
    public class SuiteSearchModel
    {
        public int ApplicationId { get; set; }

        public string FullName { get; set; }

        public string Publisher { get; set; }

        public bool Suite { get; set; }

        public bool SuiteMember { get; set; }
    }
}
