using System;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// -
    /// </summary>
    public class LicenseKeySelectionModel
    {
        public int SoftwareLicenseID { get; set; }

        public int KeyID { get; set; }

        public string Value { get; set; }
    }
}
