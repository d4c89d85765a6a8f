using System;

namespace Welrotec.Web.Data.ViewModels.SystemHealth
{
    /// <summary>
    /// The SKU library widget of the system health page: its version and when it was last imported.
    /// </summary>
    public class SKUWidgetModel
    {
        public int Version { get; set; }

        public DateTime? UpdateDate { get; set; }
    }
}
