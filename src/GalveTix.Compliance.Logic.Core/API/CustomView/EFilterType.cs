namespace GalveTix.Compliance.Logic.Core.API.CustomView
{
    /// <summary>
    /// The kind of filter that a column of a custom view offers: free text, or a choice among the values that
    /// the column's options statement lists.
    /// </summary>
    public enum EFilterType
    {
        TextFilter,

        PersistentEnumFilter
    }
}
