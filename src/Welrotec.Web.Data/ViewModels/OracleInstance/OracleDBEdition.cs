namespace Welrotec.Web.Data.ViewModels.OracleInstance
{
    /// <summary>
    /// An edition of the Oracle database.
    /// </summary>
    public class OracleDBEdition
    {
        public int EditionId { get; set; }

        public string EditionName { get; set; }
    }
}
