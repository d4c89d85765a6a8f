/*
 * Exposes a settable FlexAuth endpoint URI and a method-based enablement check.
 */
namespace Welrotec.Web.Logic.Configuration
{
    public interface IFlexAuthEndpointConfiguration
    {

        string EndpointUri { get; set; }
        bool IsEnabled();
    }
}
