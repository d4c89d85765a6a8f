namespace Welrotec.Web.Data.ViewModels
{
    public class InventoryIssuesWidgetModel
    {
        /// <summary>
        /// The computers never inventoried.
        /// </summary>
        public int NotInventoried { get; set; }
    }
}
