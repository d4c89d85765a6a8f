// Part of the stand-in for the FlexNet Operations SubscribeNet web service: a type of its client proxy.

namespace Welrotec.Web.Logic.Services.Operators.EvvoDorOperations
{
    /// <summary>
    /// The SOAP header that carries the session.
    /// </summary>
    public class SessionHeader
    {
        public string SessionID { get; set; }
    }
}
