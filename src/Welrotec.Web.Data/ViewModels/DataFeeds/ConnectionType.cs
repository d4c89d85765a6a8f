namespace Welrotec.Web.Data.ViewModels.DataFeeds
{
    /// <summary>
    /// The kinds of inventory connection (ComplianceConnection.ConnectionTypeID).
    /// </summary>
    public enum ConnectionType
    {
        CustomerDataSchedule = 4
    }
}
