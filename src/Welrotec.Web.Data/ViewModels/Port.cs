namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A port that a beacon action scans.
    /// </summary>
    public class Port
    {
        public string PortNumber { get; set; }
    }
}
