namespace Welrotec.Beacon.Data.PolicyModel
{
    /// <summary>
    /// A filter on the devices' names.
    /// </summary>
    public class MachineNameFilter : SimpleFilter
    {
    }
}
