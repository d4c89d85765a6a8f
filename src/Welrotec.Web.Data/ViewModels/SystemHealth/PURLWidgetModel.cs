using System;

namespace Welrotec.Web.Data.ViewModels.SystemHealth
{
    /// <summary>
    /// The product use rights library (PURL) widget of the system health page: its version and when it was last imported.
    /// </summary>
    public class PURLWidgetModel
    {
        public int Version { get; set; }

        public DateTime? UpdateDate { get; set; }
    }
}
