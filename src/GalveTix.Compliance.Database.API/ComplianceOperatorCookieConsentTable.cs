/*
 * Reads the cookie consents through the session, collecting those of one operator into a
 * ComplianceOperatorCookieConsentCollection.
 */
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The operators' consents to optional cookies.
    /// </summary>
    public class ComplianceOperatorCookieConsentTable : TableBase<ComplianceOperatorCookieConsent, ComplianceOperatorCookieConsentCollection>
    {
        public ComplianceOperatorCookieConsentTable(XpoSession session)
            : base(session)
        {
        }

        public ComplianceOperatorCookieConsentCollection GetAllByComplianceOperatorID(int complianceOperatorID)
        {
            // Returns the rows for every cookie the operator has made a choice about, whether
            // allowed or refused.
            return Collect(Session.Query<ComplianceOperatorCookieConsent>().Where(c => c.ComplianceOperatorID == complianceOperatorID));
        }
    }
}
