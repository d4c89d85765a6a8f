namespace Welrotec.Web.Data.ViewModels
{
    public class UnassignedInventoryWidgetModel
    {
        /// <summary>
        /// The computers assigned to no user and no location.
        /// </summary>
        public int UnassignedComputers { get; set; }
    }
}
