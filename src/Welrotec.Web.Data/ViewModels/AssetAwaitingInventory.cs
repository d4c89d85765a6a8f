namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A managed asset that no computer is the inventory of yet.
    /// </summary>
    public class AssetAwaitingInventory : AssetsListModel
    {
    }
}
