namespace Welrotec.Web.Data.ViewModels
{
    public class UnresolvedPurchasesWidgetModel
    {
        /// <summary>
        /// The purchase lines neither processed into licences nor cancelled.
        /// </summary>
        public int UnresolvedPurchases { get; set; }
    }
}
