using System;

namespace Welrotec.Web.Data.ViewModels.SystemHealth
{
    /// <summary>
    /// The application recognition library (ARL) widget of the system health page: the last import and whether newer inventory settings are waiting to be chosen.
    /// </summary>
    public class ARLWidgetModel
    {
        public int SoftwareRecognitionImportID { get; set; }

        public string ARLVersion { get; set; }

        public DateTime? UpdateDate { get; set; }

        public bool IsSuccess { get; set; }

        public bool IsNewInventorySettingsFileAvailable { get; set; }

        public int NewInventorySettingsFileCount { get; set; }
    }
}
