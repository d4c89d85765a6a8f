namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// The privilege that a role has on an area of the product, ordered from none to denied: a feature
    /// needs at least its minimum privilege. The set of all of an area's features is kept under
    /// <see cref="None"/>, which the access rights also call <see cref="All"/> and <see cref="NoAccess"/>.
    /// The drop-down's choices stand among the features' minimums: <see cref="View"/> above the reading
    /// features, <see cref="Execute"/> and <see cref="Create"/> above the writing ones, and <see cref="Modify"/>
    /// and <see cref="Delete"/> above the configuring ones of the administration areas.
    /// </summary>
    public enum PrivilegeType
    {
        None = 0,
        NoAccess = None,
        All = None,
        ReadOnly,
        View,
        WritePublic,
        Execute,
        Create,
        Private,
        SuperAdministrator,
        Write,
        Transfer,
        Connect,
        ServerConfigure,
        Modify,
        Delete,
        Admin,
        Custom,
        Consumer,
        Executor,
        Author,
        Denied
    }
}
