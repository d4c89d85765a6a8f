// Stand-in for the SAML identity-provider support of the product's sign-on (GalveTix.Compliance.Security.Sso):
// the exception that a failed SAML sign-on raises, wrapping the cause that the SAML2 library gave.
using System;

namespace GalveTix.Compliance.Security.Sso
{
    /// <summary>
    /// A failed SAML sign-on.
    /// </summary>
    public class SamlCoreException : Exception
    {
        public SamlCoreException(string message)
            : base(message)
        {
        }

        public SamlCoreException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
