namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// Another licence that covers one of the applications of the licence being edited.
    /// </summary>
    public class AdditionalApplicationListModel
    {
        public int SoftwareTitleID { get; set; }

        public string ApplicationName { get; set; }

        public int SoftwareLicenseID { get; set; }

        public string LicenseName { get; set; }
    }
}
