/*
 * Records whether the operator allows one cookie, identified by ID, name and type.
 */
namespace Welrotec.Web.Data.ViewModels
{
    public class OperatorCookieConsentModel
    {
        public int CookieID { get; set; }

        public string Name { get; set; }

        public int CookieType { get; set; }

        public bool IsAllowed { get; set; }
    }
}
