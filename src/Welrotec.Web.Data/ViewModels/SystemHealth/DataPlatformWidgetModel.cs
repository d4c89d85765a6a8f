using System;

namespace Welrotec.Web.Data.ViewModels.SystemHealth
{
    /// <summary>
    /// The data platform widget of the system health page: whether a data platform connection is configured and when it last imported.
    /// </summary>
    public class DataPlatformWidgetModel
    {
        public bool IsConfigured { get; set; }

        public DateTime? LastImportEnded { get; set; }
    }
}
