namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// An account of FlexNet Operations On Demand.
    /// </summary>
    public class FnoodAccount
    {
        public string accountName { get; set; }

        public string accountID { get; set; }

        public string valbevoID { get; set; }

        public string fnmpTenantID { get; set; }
    }
}
