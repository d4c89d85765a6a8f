namespace Welrotec.Web.Core.Models
{
    /// <summary>
    /// An alert about an object, as its edit page shows it.
    /// </summary>
    public class NotificationModel
    {
    }
}
