/*
 * Carries a single number: how many unauthorized installations were counted.
 */
namespace Welrotec.Web.Data.ViewModels
{
    public class UnauthorizedInstallations
    {
        public int Count { get; set; }
    }
}
