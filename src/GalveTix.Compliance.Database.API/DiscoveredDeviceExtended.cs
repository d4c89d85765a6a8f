namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The values that stand for "none" in the keys of discovered devices.
    /// </summary>
    public static class DiscoveredDeviceExtended
    {
        /// <summary>
        /// The key of a device not yet stored.
        /// </summary>
        public const int DefaultDeviceID = 0;

        /// <summary>
        /// The computer of a device that is no inventoried computer.
        /// </summary>
        public const int DefaultComputerID = 0;
    }
}
