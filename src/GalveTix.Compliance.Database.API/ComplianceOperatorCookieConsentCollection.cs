using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// Cookie consents of operators.
    /// </summary>
    public class ComplianceOperatorCookieConsentCollection : List<ComplianceOperatorCookieConsent>
    {
    }
}
