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

        /// <summary>
        /// The context of the controller that serves the request.
        /// </summary>
        System.Web.Mvc.ControllerContext ControllerContext { get; }
    }
}
