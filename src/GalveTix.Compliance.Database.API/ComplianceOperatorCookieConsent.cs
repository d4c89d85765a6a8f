/*
 * Records one operator's choice to allow or refuse one optional cookie, with nullable dates of
 * creation and update. ComplianceOperatorCookieConsentTable reads an operator's choices by
 * ComplianceOperatorID.
 */
using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// Whether an operator allows an optional cookie.
    /// </summary>
    public class ComplianceOperatorCookieConsent : DatabaseObject
    {
        [Key(true)]
        public int ComplianceOperatorCookieConsentID { get; set; }

        public int ComplianceOperatorID { get; set; }

        public int CookieID { get; set; }

        public bool IsAllowed { get; set; }

        public DateTime? DateCreated { get; set; }

        public DateTime? DateUpdated { get; set; }
    }
}
