// Part of the stand-in for the beacon broker (Welrotec.Broker): the kinds of connection to it.
namespace Welrotec.Broker.Connections
{
    /// <summary>
    /// The kind of connection made to the broker.
    /// </summary>
    public enum ConnectionType
    {
        Admin,

        ReadOnly,

        /// <summary>
        /// A connection to the sites' (tenants') databases.
        /// </summary>
        SiteConnection
    }
}
