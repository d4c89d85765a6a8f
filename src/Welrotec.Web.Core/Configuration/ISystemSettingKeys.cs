namespace Welrotec.Web.Core.Configuration
{
    /// <summary>
    /// The keys of the operator's settings; each property names one, and its type is the setting's.
    /// </summary>
    public interface ISystemSettingKeys
    {
        /// <summary>
        /// The layout of a grid (its columns, their order and widths).
        /// </summary>
        string GridLayout { get; }

        /// <summary>
        /// Whether a list shows only the items with notifications.
        /// </summary>
        bool ShowNotificationsOnly { get; }
    }
}
