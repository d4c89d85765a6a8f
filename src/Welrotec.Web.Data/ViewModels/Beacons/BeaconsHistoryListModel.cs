namespace Welrotec.Web.Data.ViewModels.Beacons
{
    public class BeaconsHistoryListModel
    {
    }
}
