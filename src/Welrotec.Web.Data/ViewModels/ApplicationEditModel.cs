using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels.Applications;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// An application (software title) as its edit form shows it.
    /// </summary>
    public class ApplicationEditModel : EditModelBase
    {
        private bool m_LicensesAutoManaged;

        public ApplicationEditModel()
        {
            Ids = new int[0];
            InstallerEvidence = new ListChanges<int>();
            AccessEvidence = new ListChanges<int>();
            WMIEvidence = new ListChanges<int>();
            FileEvidence = new ListChanges<int, ApplicationFileEvidenceChangesModel>();
            SuiteEvidence = new ListChanges<int, ApplicationSuiteEvidenceChangesModel>();
            SuiteMemberEvidence = new ListChanges<int, ApplicationSuiteEvidenceChangesModel>();
            RelatedComputers = new ListChanges<int>();
            LicenseOrder = new List<ApplicationLicenseConsumptionListModel>();
            VersionOrder = new List<ApplicationVersionModel>();
            EditionOrder = new List<ApplicationEditionModel>();
            EndOfSupportLifeList = new List<ApplicationEndOfSupportLifeListModel>();
            ServicePackList = new List<ApplicationServicePackListModel>();
            Notifications = new List<NotificationModel>();
        }

        /// <summary>
        /// A model for editing the applications with the keys together.
        /// </summary>
        public ApplicationEditModel(int[] keys)
            : this()
        {
            Ids = keys;
            IsMultiEdit = keys.Length > 1;
        }

        [Key]
        public int SoftwareTitleID { get; set; }

        public int[] Ids { get; set; }

        public bool IsMultiEdit { get; set; }

        public bool ShowContainers { get; set; }

        public IEnumerable<NotificationModel> Notifications { get; set; }

        /// <summary>
        /// The application's licences, in the order in which they are consumed.
        /// </summary>
        public IEnumerable<ApplicationLicenseConsumptionListModel> LicenseOrder { get; set; }

        public IEnumerable<ApplicationVersionModel> VersionOrder { get; set; }

        public IEnumerable<ApplicationEditionModel> EditionOrder { get; set; }

        /// <summary>
        /// The tab "General" of the edit page: the properties below, up to the next tab, are shown on it.
        /// </summary>
        [Display(Name = "General")]
        public LayoutTab General { get; set; }

        public string Name { get; set; }

        public string FullName { get; set; }

        public string Publisher { get; set; }

        public int? PublisherID { get; set; }

        public string Product { get; set; }

        public int? ProductID { get; set; }

        public string Version { get; set; }

        public int? VersionID { get; set; }

        public string Edition { get; set; }

        public int? EditionID { get; set; }

        public int Status { get; set; }

        public int SoftwareTitleActionID { get; set; }

        public int OperatorManageStateID { get; set; }

        public int Classification { get; set; }

        public string Category { get; set; }

        public string CategoryGroupExID { get; set; }

        public string Notes { get; set; }

        public string WelrotecID { get; set; }

        public string Source { get; set; }

        public bool IsLocal { get; set; }

        public bool IsLocked { get; set; }

        public bool IsUpdatedByARL { get; set; }

        public int Installed { get; set; }

        /// <summary>
        /// The tab "Lifecycle" of the edit page: the properties below, up to the next tab, are shown on it.
        /// </summary>
        [Display(Name = "Lifecycle")]
        public LayoutTab Lifecycle { get; set; }

        public int? SoftwareLifeCycleID { get; set; }

        public DateTime? AvailabilityDate { get; set; }

        public DateTime? EndOfAvailabilityDate { get; set; }

        public DateTime? ReleaseDate { get; set; }

        public DateTime? SupportedUntil { get; set; }

        public DateTime? ExtendedSupportUntil { get; set; }

        public DateTime? StartOfLifeDate { get; set; }

        public DateTime? EndOfSalesDate { get; set; }

        public DateTime? EndOfLifeDate { get; set; }

        public ApplicationEditModel_CustomEOSL CustomEOSL { get; set; } = new ApplicationEditModel_CustomEOSL();

        public IEnumerable<ApplicationEndOfSupportLifeListModel> EndOfSupportLifeList { get; set; }

        public IEnumerable<ApplicationServicePackListModel> ServicePackList { get; set; }

        /// <summary>
        /// The tab "Suite" of the edit page: the properties below, up to the next tab, are shown on it.
        /// </summary>
        [Display(Name = "Suite")]
        public LayoutTab Suite { get; set; }

        public ApplicationEditModel_SuiteDetails SuiteDetails { get; set; } = new ApplicationEditModel_SuiteDetails();

        /// <summary>
        /// The tab "Usage" of the edit page: the properties below, up to the next tab, are shown on it.
        /// </summary>
        [Display(Name = "Usage")]
        public LayoutTab Usage { get; set; }

        public ApplicationEditModel_UsageDetails UsageDetails { get; set; } = new ApplicationEditModel_UsageDetails();

        /// <summary>
        /// The tab "Evidence" of the edit page: the properties below, up to the next tab, are shown on it.
        /// </summary>
        [Display(Name = "Evidence")]
        public LayoutTab Evidence { get; set; }

        public ListChanges<int> InstallerEvidence { get; set; }

        public ListChanges<int> AccessEvidence { get; set; }

        public ListChanges<int> WMIEvidence { get; set; }

        public ListChanges<int, ApplicationFileEvidenceChangesModel> FileEvidence { get; set; }

        public ListChanges<int, ApplicationSuiteEvidenceChangesModel> SuiteEvidence { get; set; }

        public ListChanges<int, ApplicationSuiteEvidenceChangesModel> SuiteMemberEvidence { get; set; }

        /// <summary>
        /// The tab "Computers" of the edit page: the properties below, up to the next tab, are shown on it.
        /// </summary>
        [Display(Name = "Computers")]
        public LayoutTab Computers { get; set; }

        public ListChanges<int> RelatedComputers { get; set; }

        /// <summary>
        /// Whether the order in which the licences are consumed is worked out automatically.
        /// </summary>
        public bool GetLicensesAutoManaged()
        {
            return m_LicensesAutoManaged;
        }

        public void SetLicensesAutoManaged(bool autoManaged)
        {
            m_LicensesAutoManaged = autoManaged;
        }
    }
}
