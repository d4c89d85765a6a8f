using System;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A licence key to choose for an allocation.
    /// </summary>
    public class LicenseKeySelectionModel
    {
        public int SoftwareLicenseID { get; set; }

        public int KeyID { get; set; }

        public string Value { get; set; }
    }
}
