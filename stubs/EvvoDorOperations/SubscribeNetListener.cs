// Stand-in for the FlexNet Operations SubscribeNet web service, which can't be had here: a plain HTTP server
// on 127.0.0.1 that the account-sync setting (signOn accountSyncUri) points at. It answers each call that
// SubscribeNetService posts from what the call sends: Login gives a new session for the user and partner
// code sent (none where either is missing), Logout ends the session, and Get and Find answer only within a
// session, from the reference sent: Get an account of that reference, named by its ID, Find the members of
// the account the reference names, who are the session's user.
using System;
using System.Collections.Generic;
using System.Net;
using Welrotec.StandIns;

namespace Welrotec.Web.Logic.Services.Operators.EvvoDorOperations
{
    /// <summary>
    /// The HTTP stand-in for the SubscribeNet web service, one per process.
    /// </summary>
    public static class SubscribeNetListener
    {
        private static readonly object s_Lock = new object();
        private static readonly Dictionary<string, string> s_Sessions = new Dictionary<string, string>();
        private static readonly LocalHttpListener s_Listener = new LocalHttpListener("SubscribeNetListener", Answer);

        /// <summary>
        /// Starts answering at the account-sync address (an http://127.0.0.1:port/ address), once per process.
        /// </summary>
        public static void EnsureStarted(string accountSyncUri)
        {
            s_Listener.EnsureStarted(accountSyncUri, "accountSyncUri");
        }

        private static void Answer(HttpListenerContext context)
        {
            SubscribeNetCall call = null;
            try
            {
                call = context.Request.HttpMethod == "POST" ? SubscribeNetService.Read<SubscribeNetCall>(LocalHttpListener.ReadBody(context)) : null;
            }
            catch (InvalidOperationException)
            {
            }
            HttpStatusCode status = HttpStatusCode.BadRequest;
            SubscribeNetAnswer answer = null;
            if (call != null)
            {
                lock (s_Lock)
                {
                    answer = Answer(call, ref status);
                }
            }
            LocalHttpListener.Reply(context, status, "text/xml; charset=utf-8", answer == null ? "" : SubscribeNetService.Write(answer));
        }

        /// <summary>
        /// The answer to the call, or null (with the status that refuses it).
        /// </summary>
        private static SubscribeNetAnswer Answer(SubscribeNetCall call, ref HttpStatusCode status)
        {
            if (call.Operation == "Login")
            {
                status = HttpStatusCode.OK;
                if (string.IsNullOrEmpty(call.Username) || string.IsNullOrEmpty(call.PartnerCode))
                {
                    return new SubscribeNetAnswer();
                }
                string sessionID = call.PartnerCode + ":" + call.Username + ":" + Guid.NewGuid().ToString("N");
                s_Sessions[sessionID] = call.Username;
                return new SubscribeNetAnswer { SessionID = sessionID };
            }
            string user;
            if (call.SessionHeader == null || call.SessionHeader.SessionID == null || !s_Sessions.TryGetValue(call.SessionHeader.SessionID, out user))
            {
                status = HttpStatusCode.Forbidden;
                return null;
            }
            var accountReference = call.Object as AccountReference;
            var membersReference = call.Object as AccountMembersReference;
            status = HttpStatusCode.OK;
            if (call.Operation == "Logout")
            {
                s_Sessions.Remove(call.SessionHeader.SessionID);
                return new SubscribeNetAnswer();
            }
            if (call.Operation == "Get" && accountReference != null && !string.IsNullOrEmpty(accountReference.ID))
            {
                return new SubscribeNetAnswer { Objects = new SubscribeNetObject[] { new Account { AccountName = accountReference.ID, Reference = accountReference } } };
            }
            if (call.Operation == "Find" && membersReference != null && !string.IsNullOrEmpty(membersReference.ID))
            {
                return new SubscribeNetAnswer { Objects = new SubscribeNetObject[] { new Member { Reference = new MemberReference { Email = user } } } };
            }
            status = HttpStatusCode.BadRequest;
            return null;
        }
    }
}
