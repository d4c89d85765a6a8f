/*
 * Declares a hook that takes an HTTP context and an optional SAML exception and returns a bool.
 */
using GalveTix.Compliance.Security.Sso;
using System.Web;

namespace Welrotec.Web.Logic.Services.Security
{
    public interface ISamlErrorHandler
    {
        bool HandleError(HttpContextBase context, SamlCoreException samlException = null);
    }
}
