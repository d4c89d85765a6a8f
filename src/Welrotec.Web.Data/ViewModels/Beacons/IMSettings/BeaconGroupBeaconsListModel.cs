namespace Welrotec.Web.Data.ViewModels.Beacons.IMSettings
{
    public class BeaconGroupBeaconsListModel
    {
    }
}
