using System;

namespace Welrotec.Web.Data.ViewModels.Applications
{
    /// <summary>
    /// A service pack of a version of an application.
    /// </summary>
    public class ApplicationServicePackListModel
    {
        public int SoftwareTitleVersionID { get; set; }

        public string Name { get; set; }

        public DateTime? EndOfSupportDate { get; set; }
    }
}
