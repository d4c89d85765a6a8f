namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A node of a device's tree: the device, its Oracle listeners, and the services that they or the device serve.
    /// </summary>
    public class DeviceTreeModel
    {
        /// <summary>
        /// The node's ID in the tree, such as "DE1", "LI2" or "SE3".
        /// </summary>
        public string ID { get; set; }

        public string ParentID { get; set; }

        /// <summary>
        /// The key of the listener or service (or device) that the node stands for.
        /// </summary>
        public int NodeIndex { get; set; }

        /// <summary>
        /// "Device", "Listener" or "Service".
        /// </summary>
        public string NodeTypeName { get; set; }

        public bool IsListener { get; set; }

        public string TreeName { get; set; }

        public string Version { get; set; }

        /// <summary>
        /// The port of the listener, or of the listener that serves the service; null for the device and its own services.
        /// </summary>
        public int? ListenerPort { get; set; }

        public bool ManuallyAdded { get; set; }

        public bool HasChildren { get; set; }
    }
}
