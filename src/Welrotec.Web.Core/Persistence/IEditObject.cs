namespace Welrotec.Web.Core.Persistence
{
    /// <summary>
    /// A view model that a persistence strategy edits as one stored row.
    /// </summary>
    public interface IEditObject
    {
    }
}
