namespace Welrotec.Beacon.Data.PolicyModel
{
    /// <summary>
    /// A filter on the devices' IP addresses.
    /// </summary>
    public class SubnetFilter : SimpleFilter
    {
    }
}
