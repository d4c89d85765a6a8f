namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// The kind of a user's responsibility for an object.
    /// </summary>
    public enum UserResponsibilityType
    {
        None,

        Owner
    }
}
