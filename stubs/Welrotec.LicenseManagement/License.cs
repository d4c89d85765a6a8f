// Stand-in for the product's licence (Welrotec.LicenseManagement): the licence check always refuses.
// No licence is installed here, so no licence term is present or available; nothing can make one so.
namespace Welrotec.LicenseManagement
{
    public sealed class License
    {
        private static readonly License s_Current = new License();

        private License()
        {
            FNMSProductFull = new LicenseTerm();
            FNMSProductAppRat = new LicenseTerm();
            EOSLData = new LicenseTerm();
            PurlBladeVMware = new LicenseTerm();
            PurlBladeIBM = new LicenseTerm();
        }

        /// <summary>
        /// The installed licence: here always one whose terms are all unavailable.
        /// </summary>
        public static License CurrentLicense
        {
            get { return s_Current; }
        }

        /// <summary>
        /// The term of the name, such as "FNMS full product": never present or available here.
        /// </summary>
        public LicenseTerm GetTerm(string termName)
        {
            return new LicenseTerm();
        }

        /// <summary>
        /// The name of the licensed product: none here, as no licence is installed.
        /// </summary>
        public string GetProductName()
        {
            return string.Empty;
        }

        public LicenseTerm FNMSProductFull { get; private set; }

        public LicenseTerm FNMSProductAppRat { get; private set; }

        /// <summary>
        /// The term for the end-of-support-life data of the application library: never available here.
        /// </summary>
        public LicenseTerm EOSLData { get; private set; }

        /// <summary>
        /// The term for the VMware inventory blade: never available here.
        /// </summary>
        public LicenseTerm PurlBladeVMware { get; private set; }

        /// <summary>
        /// The term for the IBM PVU inventory blade: never available here.
        /// </summary>
        public LicenseTerm PurlBladeIBM { get; private set; }

        /// <summary>
        /// Whether the licence is for application recognition only (its AppRat term available without the full
        /// product's): computed from the terms, so never here.
        /// </summary>
        public bool HasFNMSProductAppRatLicenseOnly()
        {
            return FNMSProductAppRat.Available && !FNMSProductFull.Available;
        }
    }
}
