namespace GalveTix.EnumerationEntities
{
    /// <summary>
    /// The kinds of fields on the edit pages (UIFieldTypeID), the same IDs as the custom property types.
    /// </summary>
    public enum UIFieldTypeEnumeration
    {
        Text = 1,
        TextArea = 2,
        CtrDecimal = 3,
        Date = 6,
        DateTime = 7,
        CtrDropDown = 8,
        CtrBool = 9,
        ReservedTab = 10,
        ReservedSection = 11
    }
}
