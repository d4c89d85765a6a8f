namespace Welrotec.Web.Data.ViewModels.OracleInstance
{
    /// <summary>
    /// An option of an Oracle instance as its edit changes it.
    /// </summary>
    public class OracleInstanceOptionsEditModel
    {
        public int SoftwareTitleId { get; set; }

        /// <summary>
        /// 1 used, 0 not used; null where the inventory decides.
        /// </summary>
        public int? Usage { get; set; }
    }
}
