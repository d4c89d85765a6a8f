namespace GalveTix.Compliance.Logic.Core.API.CustomView
{
    /// <summary>
    /// The comparison of a filter condition of a custom view.
    /// </summary>
    public enum FilterConditionOperation
    {
    }
}
