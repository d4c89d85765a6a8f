namespace Welrotec.Web.Core.Models
{
    /// <summary>
    /// The description of a view model class.
    /// </summary>
    public interface IViewModel
    {
        /// <summary>
        /// The property whose value names an object of the class.
        /// </summary>
        string DisplayPropertyName { get; }
    }
}
