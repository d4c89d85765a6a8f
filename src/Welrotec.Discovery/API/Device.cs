namespace Welrotec.Discovery.API
{
    /// <summary>
    /// A device of the network, as discovery and the beacons' targeting see it.
    /// </summary>
    public class Device
    {
        public string DeviceName { get; set; }

        public string IPAddress { get; set; }
    }
}
