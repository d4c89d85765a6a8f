namespace Welrotec.Web.Core.Models
{
    /// <summary>
    /// The type of a model property that starts a section within a tab of an edit page.
    /// </summary>
    public class LayoutSection
    {
    }
}
