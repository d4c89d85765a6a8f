/*
 * Gives one account's login, name, email, job title, status, enabled and interactive flags and
 * access count, for display as a list row.
 */
namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// An account that has no role yet.
    /// </summary>
    public class NewAccountView
    {
        public int AccountID { get; set; }

        public string Login { get; set; }

        public string Name { get; set; }

        public string Status { get; set; }

        public bool Enabled { get; set; }

        public string Email { get; set; }

        public string JobTitle { get; set; }

        public int AccessCount { get; set; }

        public bool Interactive { get; set; }
    }
}
