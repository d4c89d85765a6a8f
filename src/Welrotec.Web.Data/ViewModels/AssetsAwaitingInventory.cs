namespace Welrotec.Web.Data.ViewModels
{
    public class AssetsAwaitingInventory
    {
        /// <summary>
        /// The assets not yet inventoried (no inventory date, reported or entered).
        /// </summary>
        public int Count { get; set; }
    }
}
