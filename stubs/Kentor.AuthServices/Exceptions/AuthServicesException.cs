// Stand-in for Kentor.AuthServices, the SAML2 service-provider library of the product's sign-on: the
// exception that its SAML checks raise. No identity provider is reached from here.
using System;

namespace Kentor.AuthServices.Exceptions
{
    /// <summary>
    /// An error found by the SAML2 library in a sign-on message.
    /// </summary>
    public class AuthServicesException : Exception
    {
        public AuthServicesException(string message)
            : base(message)
        {
        }

        public AuthServicesException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
