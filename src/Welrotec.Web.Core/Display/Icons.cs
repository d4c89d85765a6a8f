namespace Welrotec.Web.Core.Display
{
    /// <summary>
    /// The icons that the pages show beside a field or a tab.
    /// </summary>
    public enum Icons
    {
        Tab
    }
}
