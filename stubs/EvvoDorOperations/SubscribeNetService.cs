// Stand-in for the FlexNet Operations SubscribeNet web service (its client proxy, SubscribeNetService):
// no such service can be reached from here, so signing in to it gives no session and every call fails.
using System;
using System.Net;

namespace Welrotec.Web.Logic.Services.Operators.EvvoDorOperations
{
    /// <summary>
    /// The client of the SubscribeNet web service.
    /// </summary>
    public class SubscribeNetService : IDisposable
    {
        public string Url { get; set; }

        public SessionHeader SessionHeaderValue { get; set; }

        /// <summary>
        /// Signs in; the session ID, or null where the service gives none (never, here).
        /// </summary>
        public string Login(string username, string password, string partnerCode)
        {
            return null;
        }

        public void Logout()
        {
            throw Unreachable();
        }

        public SubscribeNetObject Get(SubscribeNetObject reference)
        {
            throw Unreachable();
        }

        public SubscribeNetObject[] Find(SubscribeNetObject reference)
        {
            throw Unreachable();
        }

        public void Dispose()
        {
        }

        private WebException Unreachable()
        {
            return new WebException("The SubscribeNet web service at " + Url + " cannot be reached", WebExceptionStatus.ConnectFailure);
        }
    }
}
