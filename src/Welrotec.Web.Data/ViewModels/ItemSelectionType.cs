namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// What a line of a beacon target names: an IP address, a device name, a device, or a site or subnet.
    /// </summary>
    public enum ItemSelectionType
    {
        IpAddress = 0,

        Name = 1,

        Device = 2,

        Group = 3
    }
}
