using System;
using System.Collections.Generic;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// When license reconciles last completed and last succeeded.
    /// </summary>
    public class ReconcileHealthStatusModel
    {
        public DateTime? LastSuccessful { get; set; }

        public DateTime? LastCompleted { get; set; }
    }
}
