namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// The built-in report folders.
    /// </summary>
    public enum SystemSearchFolder
    {
        PrivateFolder,
    }
}
