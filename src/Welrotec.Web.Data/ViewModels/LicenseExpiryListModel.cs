using System;

namespace Welrotec.Web.Data.ViewModels
{
    public class LicenseExpiryListModel
    {
        public int SoftwareLicenseID { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// What expires: the licence itself, or maintenance bought for it.
        /// </summary>
        public bool IsMaintenance { get; set; }

        public string Description { get; set; }

        public DateTime ExpiryDate { get; set; }
    }
}
