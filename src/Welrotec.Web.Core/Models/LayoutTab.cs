namespace Welrotec.Web.Core.Models
{
    /// <summary>
    /// The type of a model property that starts a tab of an edit page.
    /// </summary>
    public class LayoutTab
    {
    }
}
