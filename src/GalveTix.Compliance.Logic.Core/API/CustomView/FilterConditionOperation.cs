namespace GalveTix.Compliance.Logic.Core.API.CustomView
{
    /// <summary>
    /// The comparison of a filter condition of a custom view.
    /// </summary>
    public enum FilterConditionOperation
    {
        beginsWith,

        between,

        containedIn,

        contains,

        endsWith,

        endsWithNC,

        equals,

        greaterThan,

        greaterThanOrEqual,

        isNonFalse,

        isNonTrue,

        lessThan,

        lessThanOrEqual,

        notBetween,

        notContainedIn,

        notContains,

        notEndsWithNC,

        notEquals,
    }
}
