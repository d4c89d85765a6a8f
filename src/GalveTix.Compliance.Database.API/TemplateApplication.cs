using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// An application whose use rights a new licence takes as its template.
    /// </summary>
    public class TemplateApplication : DatabaseObject
    {
        [Key]
        public int TemplateApplicationID { get; set; }

        public string Publisher { get; set; }

        /// <summary>
        /// The application that the template is for.
        /// </summary>
        public int SoftwareTitleID { get; set; }
    }
}
