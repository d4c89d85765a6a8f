namespace GalveTix.Compliance.Logic.Core.API.CustomView
{
    /// <summary>
    /// How a column of a custom view takes part in the text search.
    /// </summary>
    public enum ColumnMatchOptions
    {
        noMatch,

        senseMatch,
    }
}
