namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// Who may see a saved search or search folder (column RestrictedAccessTypeID): its creator only, or every
    /// operator.
    /// </summary>
    public enum RestrictedAccessType
    {
        Private = 1,

        Public = 2
    }
}
