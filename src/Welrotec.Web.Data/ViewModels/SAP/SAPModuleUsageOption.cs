namespace Welrotec.Web.Data.ViewModels.SAP
{
    /// <summary>
    /// How the usage of a SAP module is counted.
    /// </summary>
    public enum SAPModuleUsageOption
    {
        /// <summary>
        /// Numbering starts at 1, so the default value 0 matches neither member.
        /// </summary>
        Any = 1,

        All = 2
    }
}
