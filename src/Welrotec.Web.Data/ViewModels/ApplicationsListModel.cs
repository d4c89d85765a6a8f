/*
 * Carries one application row for the lists, with its state kept as numbers and flags rather than
 * text.
 */
namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// An application as the application lists show it.
    /// </summary>
    public class ApplicationsListModel
    {
        public int SoftwareTitleID { get; set; }

        public string Name { get; set; }

        public string FullName { get; set; }

        public string Publisher { get; set; }

        public string Product { get; set; }

        public string Version { get; set; }

        public string Edition { get; set; }

        /// <summary>
        /// A plain int; ApplicationStatus names only one value here, Unauthorized as 2.
        /// </summary>
        public int Status { get; set; }

        public bool HasInstalls { get; set; }

        public int Installed { get; set; }

        public bool Licensed { get; set; }

        public CustomSource CustomSource { get; set; }
    }
}
