namespace Welrotec.Beacon.Data
{
    public class BeaconUpgradeVersionList
    {
    }
}
