using System;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// The end of support life that an operator set for an application.
    /// </summary>
    public class ApplicationEditModel_CustomEOSL
    {
        public bool HasCustomSupport { get; set; }

        public DateTime? EndDate { get; set; }
    }
}
