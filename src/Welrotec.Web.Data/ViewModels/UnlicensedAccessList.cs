namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// An application with access that no licence covers.
    /// </summary>
    public class UnlicensedAccessList
    {
        public int SoftwareTitleID { get; set; }

        public string FullName { get; set; }

        public string Publisher { get; set; }

        public int Accessed { get; set; }

        public int Licensed { get; set; }

        public int Unlicensed { get; set; }
    }
}
