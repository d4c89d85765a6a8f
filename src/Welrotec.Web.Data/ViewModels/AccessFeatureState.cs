namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// Whether a role may use a feature.
    /// </summary>
    public enum AccessFeatureState
    {
        Undefined,
        Grant,
        Deny,
        Yes = Grant,
        No = Deny,
        Read_Write_Access_Allowed
    }
}
