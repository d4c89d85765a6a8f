// Stand-in for the product's licence (Welrotec.LicenseManagement): the licence check always refuses.
// No licence is installed here, so no licence term is present or available; nothing can make one so.
namespace Welrotec.LicenseManagement
{
    public sealed class License : LicenseDetailsInstance
    {
        private static readonly License s_Current = new License();

        private License()
        {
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

        /// <summary>
        /// The licence of the tenant of the UID: none is installed here, so one with no term available.
        /// </summary>
        public static LicenseDetailsInstance GetLicenseByTenant(string tenantUID)
        {
            return new LicenseDetailsInstance();
        }

        /// <summary>
        /// The company that the installed licence is issued to: none here.
        /// </summary>
        public static string CompanyName
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// When the installed licence expires: no licence is installed here, so no date.
        /// </summary>
        public static System.DateTime? ExpiryDate
        {
            get { return null; }
        }
    }
}
