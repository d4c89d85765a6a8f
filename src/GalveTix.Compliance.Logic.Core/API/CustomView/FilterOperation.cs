namespace GalveTix.Compliance.Logic.Core.API.CustomView
{
    /// <summary>
    /// How the conditions of a filter group are joined.
    /// </summary>
    public enum FilterOperation
    {
        and,

        or,
    }
}
