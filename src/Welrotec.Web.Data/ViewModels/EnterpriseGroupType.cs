namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// The kinds of enterprise group.
    /// </summary>
    public enum EnterpriseGroupType
    {
    }
}
