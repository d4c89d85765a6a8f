namespace Welrotec.Web.Core.Models
{
    /// <summary>
    /// A column that the user filters a list on.
    /// </summary>
    public enum UserColumn
    {
        Publisher,
        Application,
        Edition,
        ApplicationName,
        EditionName
    }
}
