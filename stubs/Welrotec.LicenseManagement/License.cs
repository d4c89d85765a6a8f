// Stand-in for the product's licence (Welrotec.LicenseManagement): the licence check always refuses.
// No licence is installed here, so no licence term is present or available; nothing can make one so.
using System;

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
        /// The licence of a tenant of a multi-tenant installation: here the installed one, as no tenant has its own.
        /// </summary>
        public static LicenseDetailsInstance GetLicenseByTenant(string tenantUID)
        {
            return s_Current;
        }

        /// <summary>
        /// The company that the licence was issued to: none here, as no licence is installed.
        /// </summary>
        public static string CompanyName
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// The date the licence expires: none here, as no licence is installed.
        /// </summary>
        public static DateTime? ExpiryDate
        {
            get { return null; }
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
    }
}
