namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// Whether a line of a beacon target takes its devices in or leaves them out.
    /// </summary>
    public enum ItemSelection
    {
        Include = 0,

        Exclude = 1
    }
}
