using System;

namespace Welrotec.Web.Data.ViewModels.SystemHealth
{
    /// <summary>
    /// A business data input (a business import) as the system health page lists it: its name and when it last completed.
    /// </summary>
    public class BusinessDataInputs
    {
        public string Name { get; set; }

        public DateTime? LastCompleted { get; set; }
    }
}
