/*
 * Pairs a number of days with a count of contracts.
 */
namespace Welrotec.Web.Data.ViewModels
{
    public class ContractExpire
    {
        public int Days { get; set; }

        public int ContractsCount { get; set; }
    }
}
