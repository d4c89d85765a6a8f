using System;

namespace Welrotec.Web.Data.ViewModels.SystemHealth
{
    /// <summary>
    /// When the licence reconcile last ran successfully.
    /// </summary>
    public class LicenseReconcileHealthStatusModel
    {
        public DateTime? LastSuccessful { get; set; }
    }
}
