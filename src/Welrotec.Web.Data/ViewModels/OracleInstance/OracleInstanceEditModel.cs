/*
 * Gathers what an Oracle instance's edit page shows and changes, on top of EditModelBase: name,
 * host, application, inventory date, installation path, licensability, parent instance and
 * Enterprise Manager host. Environment and role are key-and-text pairs. Users and options are two
 * ListChanges collections keyed by int.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Data.ViewModels.OracleInstance
{
    /// <summary>
    /// An Oracle instance for edit: its general properties, its users and its options.
    /// </summary>
    public class OracleInstanceEditModel : EditModelBase
    {
        public OracleInstanceEditModel()
        {
            // Both collections are created here, so a new model starts with neither of them null.
            OracleUsers = new ListChanges<int, OracleUsersEditModel>();
            Options = new ListChanges<int, OracleInstanceOptionsEditModel>();
        }

        /// <summary>
        /// The DataAnnotations Key attribute marks Id as the model's identity for code that reads
        /// data annotations.
        /// </summary>
        [Key]
        public int Id { get; set; }

        public string Name { get; set; }

        public string Computer { get; set; }

        public string Application { get; set; }

        public int ApplicationId { get; set; }

        public string BusinessApplication { get; set; }

        public DateTime? LastInventoryDate { get; set; }

        public string InstallationPath { get; set; }

        public StringWithKey<int> Environment { get; set; }

        public StringWithKey<int> Role { get; set; }

        public bool Licensable { get; set; }

        public int ParentInstanceId { get; set; }

        /// <summary>
        /// Nullable, so an instance can have no Enterprise Manager host.
        /// </summary>
        public int? EnterpriseManagerHostID { get; set; }

        public string EnterpriseManagerHostName { get; set; }

        public ListChanges<int, OracleUsersEditModel> OracleUsers { get; set; }

        public ListChanges<int, OracleInstanceOptionsEditModel> Options { get; set; }
    }
}
