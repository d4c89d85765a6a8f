/*
 * Same shape as ContractExpire: a count of contracts for a number of days.
 */
namespace Welrotec.Web.Data.ViewModels
{
    public class ContractRenewals
    {
        public int Days { get; set; }

        public int ContractsCount { get; set; }
    }
}
