/*
 * An edit of one Oracle user's consumed count, which is nullable.
 */
namespace Welrotec.Web.Data.ViewModels
{
    public class OracleUserConsumptionEditModel
    {
        public int? CountConsumed { get; set; }

        public string OracleUser { get; set; }
    }
}
