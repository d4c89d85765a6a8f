/*
 * Holds an Oracle EBS application for its edit page: its name, application, host computer, EBS
 * server instance and last inventory date. Its users are held in a ListChanges of
 * OracleUsersEditModel keyed by int.
 */
using Welrotec.Web.Core.Models;
using System;

namespace Welrotec.Web.Data.ViewModels.OracleInstance
{
    /// <summary>
    /// An Oracle EBS application for edit.
    /// </summary>
    public class OracleEBSApplicationEditModel
    {
        public OracleEBSApplicationEditModel()
        {
            // Creates OracleUsers up front, so a newly built model does not start with it null;
            // the setter can still replace it.
            OracleUsers = new ListChanges<int, OracleUsersEditModel>();
        }

        public int Id { get; set; }

        public string Name { get; set; }

        public string Application { get; set; }

        public int ApplicationId { get; set; }

        public string Computer { get; set; }

        public string EBSServerInstance { get; set; }

        public DateTime? LastInventoryDate { get; set; }

        public ListChanges<int, OracleUsersEditModel> OracleUsers { get; set; }
    }
}
