using System;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A software usage record of the inventory database: an application used on a computer by a user.
    /// </summary>
    public class IMSoftwareUsageModel
    {
        public int SoftwareUsageID { get; set; }

        public int ComputerID { get; set; }

        public string UserName { get; set; }

        public string FileName { get; set; }

        public DateTime UsageDate { get; set; }

        public int UsageMinutes { get; set; }
    }
}
