namespace Welrotec.Web.Core.Display
{
    /// <summary>
    /// The values that a request keeps while it runs, by name.
    /// </summary>
    public class RequestItems
    {
        /// <summary>
        /// Whether the request is binding a model's properties.
        /// </summary>
        public bool IsBinding { get; set; }

        /// <summary>
        /// What the controller that serves the request tells the logic.
        /// </summary>
        public IControllerData ControllerData { get; set; }
    }
}
