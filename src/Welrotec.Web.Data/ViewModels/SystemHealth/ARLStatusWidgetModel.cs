using System;

namespace Welrotec.Web.Data.ViewModels.SystemHealth
{
    /// <summary>
    /// The last import of the application recognition library (ARL), as the view of the system health page reads it.
    /// </summary>
    public class ARLStatusWidgetModel
    {
        public int SoftwareRecognitionImportID { get; set; }

        public int ARLVersion { get; set; }

        public DateTime? UpdatedAt { get; set; }

        public bool IsSuccess { get; set; }
    }
}
