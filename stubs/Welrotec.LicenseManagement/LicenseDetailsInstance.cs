// Stand-in for the product's licence (Welrotec.LicenseManagement): the terms of a licence, none of which is
// present or available here, as no licence is installed.
namespace Welrotec.LicenseManagement
{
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
            ComplianceAPIIntegration = new LicenseTerm<bool?>();
            MaxManagedDevices = new LicenseTerm<long?>();
            MaxManagedServers = new LicenseTerm<long?>();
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

        /// <summary>
        /// The term that lets a tenant's operators sign in read-only without an account: never available here.
        /// </summary>
        public LicenseTerm MSPStreamlinedLogin { get; private set; }

        public LicenseTerm ServiceNowIntegration { get; private set; }

        public LicenseTerm SaasManagerIntegration { get; private set; }

        public LicenseTerm<bool?> ComplianceAPIIntegration { get; private set; }

        /// <summary>
        /// The number of devices that the licence lets the product manage: no value here.
        /// </summary>
        public LicenseTerm<long?> MaxManagedDevices { get; private set; }

        public LicenseTerm<long?> MaxManagedServers { get; private set; }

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
