namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// Who can see a saved report.
    /// </summary>
    public enum SavedViewAccess
    {
        Personal,

        Public,

        Private,
    }
}
