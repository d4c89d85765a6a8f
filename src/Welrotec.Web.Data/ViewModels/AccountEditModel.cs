/*
 * Holds an operator account's editable values as plain auto-properties, with no key attribute,
 * validation or defaults.
 */
using System.Collections.Generic;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// An operator account, as edited.
    /// </summary>
    public class AccountEditModel
    {
        public int AccountID { get; set; }

        public string Name { get; set; }

        public string Email { get; set; }

        public bool Enabled { get; set; }

        public string JobTitle { get; set; }

        /// <summary>
        /// No constructor sets this list, so it starts null and readers must check it.
        /// </summary>
        public List<AccountRoles> Roles { get; set; }

        public string OperatorLogin { get; set; }

        public int AccessCount { get; set; }

        public bool Interactive { get; set; }

        public string Description { get; set; }

        public int AccessLimit { get; set; }
    }
}
