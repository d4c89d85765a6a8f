namespace Welrotec.Web.Data
{
    /// <summary>
    /// Values that the logic shares with the web UI.
    /// </summary>
    public static class LogicHelper
    {
        /// <summary>
        /// The ID that stands for no object.
        /// </summary>
        public const int InvalidID = -1;
    }
}
