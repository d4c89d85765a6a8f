// Stand-in for the product's licence (Welrotec.LicenseManagement): the details of a licence, its terms.
// No licence is installed here, so none of its terms is present or available.
namespace Welrotec.LicenseManagement
{
    /// <summary>
    /// The details of a licence (the installed one, or a tenant's): here never installed, with no term available.
    /// </summary>
    public class LicenseDetailsInstance
    {
        internal LicenseDetailsInstance()
        {
            FNMSProductFull = new LicenseTerm();
            FNMSProductAppRat = new LicenseTerm();
            EOSLData = new LicenseTerm();
            PurlBladeIBM = new LicenseTerm();
            PurlBladeMicrosoft = new LicenseTerm();
            PurlBladeOracle = new LicenseTerm();
            PurlBladeSymantec = new LicenseTerm();
            PurlBladeVMware = new LicenseTerm();
            PurlBladeSAPPackages = new LicenseTerm();
            FNMClients = new LicenseTerm();
            FNMDatacenters = new LicenseTerm();
            MSPStreamlinedLogin = new LicenseTerm();
            ServiceNowIntegration = new LicenseTerm();
            SaasManagerIntegration = new LicenseTerm();
            ComplianceAPIIntegration = new LicenseValueTerm<bool>();
            MaxManagedDevices = new LicenseValueTerm<long?>();
            MaxManagedServers = new LicenseValueTerm<long?>();
        }

        /// <summary>
        /// Whether a licence is installed: never here.
        /// </summary>
        public bool IsInstalled
        {
            get { return false; }
        }

        public LicenseTerm FNMSProductFull { get; private set; }

        public LicenseTerm FNMSProductAppRat { get; private set; }

        /// <summary>
        /// The term for the end-of-support-life data of the application library: never available here.
        /// </summary>
        public LicenseTerm EOSLData { get; private set; }

        public LicenseTerm PurlBladeIBM { get; private set; }

        public LicenseTerm PurlBladeMicrosoft { get; private set; }

        public LicenseTerm PurlBladeOracle { get; private set; }

        public LicenseTerm PurlBladeSymantec { get; private set; }

        public LicenseTerm PurlBladeVMware { get; private set; }

        public LicenseTerm PurlBladeSAPPackages { get; private set; }

        public LicenseTerm FNMClients { get; private set; }

        public LicenseTerm FNMDatacenters { get; private set; }

        public LicenseTerm MSPStreamlinedLogin { get; private set; }

        public LicenseTerm ServiceNowIntegration { get; private set; }

        public LicenseTerm SaasManagerIntegration { get; private set; }

        public LicenseValueTerm<bool> ComplianceAPIIntegration { get; private set; }

        /// <summary>
        /// How many devices the licence lets be managed: no value here.
        /// </summary>
        public LicenseValueTerm<long?> MaxManagedDevices { get; private set; }

        /// <summary>
        /// How many servers the licence lets be managed: no value here.
        /// </summary>
        public LicenseValueTerm<long?> MaxManagedServers { get; private set; }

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
