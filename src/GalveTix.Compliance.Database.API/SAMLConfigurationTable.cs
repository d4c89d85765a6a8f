/*
 * Gives access to the SAML configuration rows through the TableBase members only, with no query of
 * its own.
 */
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The SAML sign-on configuration.
    /// </summary>
    public class SAMLConfigurationTable : TableBase<SAMLConfiguration>
    {
        public SAMLConfigurationTable(XpoSession session)
            : base(session)
        {
        }
    }
}
