namespace Welrotec.Web.Core.Display
{
    /// <summary>
    /// What the web UI's controller that serves the request tells the logic.
    /// </summary>
    public interface IControllerData
    {
        /// <summary>
        /// The context under which the operator's settings for the controller are kept.
        /// </summary>
        string SettingsContext { get; }
    }
}
