namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// The privilege that a role has on an area of the product, ordered from none to denied: a feature
    /// needs at least its minimum privilege. The set of all of an area's features is kept under
    /// <see cref="None"/>, which the access rights also call <see cref="All"/> and <see cref="NoAccess"/>.
    /// </summary>
    public enum PrivilegeType
    {
        None = 0,
        NoAccess = None,
        All = None,
        ReadOnly,
        WritePublic,
        Private,
        SuperAdministrator,
        View,
        Execute,
        Create,
        Modify,
        Write,
        Transfer,
        Delete,
        Connect,
        ServerConfigure,
        Admin,
        Custom,
        Consumer,
        Executor,
        Author,
        Denied
    }
}
