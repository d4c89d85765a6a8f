namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// An asset in the list of managed assets.
    /// </summary>
    public class AssetsListManagedModel : AssetsListModel
    {
    }
}
