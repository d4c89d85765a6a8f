using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// An installer evidence on its edit page, with the changes to the applications it is linked to.
    /// </summary>
    public class InstallerEvidencePropertiesModel : EditModelBase
    {
        public InstallerEvidencePropertiesModel()
        {
            Applications = new ListChanges<int>();
            Notifications = new List<NotificationModel>();
        }

        [Key]
        public int InstallerEvidenceId { get; set; }

        public string Name { get; set; }

        public string Version { get; set; }

        public string Publisher { get; set; }

        public int Type { get; set; }

        /// <summary>
        /// "Yes" where inventory has found the evidence, else "No".
        /// </summary>
        public string Active { get; set; }

        /// <summary>
        /// "Yes" where the evidence is linked to an application, else "No".
        /// </summary>
        public string Assigned { get; set; }

        /// <summary>
        /// 0 where the operator has set the evidence aside, 1 where not.
        /// </summary>
        public int Ignored { get; set; }

        /// <summary>
        /// Whether the evidence was made here, so that its name may be edited.
        /// </summary>
        public bool IsLocal { get; set; }

        /// <summary>
        /// Where the evidence comes from.
        /// </summary>
        public string Source { get; set; }

        public int Matches { get; set; }

        public List<NotificationModel> Notifications { get; set; }

        public ListChanges<int> Applications { get; set; }
    }
}
