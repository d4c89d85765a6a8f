namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// An application with installations that no licence covers.
    /// </summary>
    public class UnlicensedInstallsList
    {
        public int SoftwareTitleID { get; set; }

        public string FullName { get; set; }

        public string Publisher { get; set; }

        public int Installed { get; set; }

        public int Licensed { get; set; }

        public int Unlicensed { get; set; }
    }
}
