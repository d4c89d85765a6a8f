using System;
using System.Collections.Generic;
using System.Linq;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// An operator account in the list of accounts.
    /// </summary>
    public class AccountListModel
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

        public bool GlobalOperator { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// The IDs of the account's roles, each in brackets: "[1],[5]"; null where it has none.
        /// </summary>
        public string RoleIDs { get; set; }

        /// <summary>
        /// The role IDs that a <see cref="RoleIDs"/> text holds.
        /// </summary>
        public static List<int> GetRoleIdsList(string roleIDs)
        {
            return (roleIDs ?? String.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(id => Int32.Parse(id.Trim().Trim('[', ']')))
                .ToList();
        }
    }
}
