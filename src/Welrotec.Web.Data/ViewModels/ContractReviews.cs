/*
 * Holds a day count and a contract count, with the same shape as ContractRenewals.
 */
namespace Welrotec.Web.Data.ViewModels
{
    public class ContractReviews
    {
        public int Days { get; set; }

        public int ContractsCount { get; set; }
    }
}
