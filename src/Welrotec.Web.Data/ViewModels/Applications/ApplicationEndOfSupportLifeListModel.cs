using System;

namespace Welrotec.Web.Data.ViewModels.Applications
{
    /// <summary>
    /// An end of support life date of an application.
    /// </summary>
    public class ApplicationEndOfSupportLifeListModel
    {
        public int SoftwareTitleID { get; set; }

        public string Name { get; set; }

        public DateTime? EndDate { get; set; }
    }
}
