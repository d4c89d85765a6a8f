// Stand-in for the FlexNet Operations SubscribeNet web service, which can't be had here: a plain HTTP server
// on 127.0.0.1 that the account-sync setting (signOn accountSyncUri) points at. It answers each call that
// SubscribeNetService posts from what the call sends: Login gives a new session for the user and partner
// code sent (none where either is missing), Logout ends the session, and Get and Find answer only within a
// session, from the reference sent: Get an account of that reference, named by its ID, Find the members of
// the account the reference names, who are the session's user.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace Welrotec.Web.Logic.Services.Operators.EvvoDorOperations
{
    /// <summary>
    /// The HTTP stand-in for the SubscribeNet web service, one per process.
    /// </summary>
    public static class SubscribeNetListener
    {
        private static readonly object s_Lock = new object();
        private static readonly Dictionary<string, string> s_Sessions = new Dictionary<string, string>();
        private static HttpListener s_Listener;

        /// <summary>
        /// Starts answering at the account-sync address (an http://127.0.0.1:port/ address), once per process.
        /// </summary>
        public static void EnsureStarted(string accountSyncUri)
        {
            lock (s_Lock)
            {
                if (s_Listener != null)
                {
                    return;
                }
                var uri = new Uri(accountSyncUri);
                if (uri.Host != "127.0.0.1")
                {
                    throw new ArgumentException("The stand-in answers on 127.0.0.1 only, not on " + uri.Host + ".", "accountSyncUri");
                }
                s_Listener = new HttpListener();
                s_Listener.Prefixes.Add(uri.GetLeftPart(UriPartial.Authority) + "/");
                s_Listener.Start();
                var thread = new Thread(Serve) { IsBackground = true, Name = "SubscribeNetListener" };
                thread.Start();
            }
        }

        private static void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = s_Listener.GetContext();
                }
                catch (HttpListenerException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                Answer(context);
            }
        }

        private static void Answer(HttpListenerContext context)
        {
            SubscribeNetCall call = null;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            {
                try
                {
                    call = context.Request.HttpMethod == "POST" ? SubscribeNetService.Read<SubscribeNetCall>(reader.ReadToEnd()) : null;
                }
                catch (InvalidOperationException)
                {
                }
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
            byte[] bytes = Encoding.UTF8.GetBytes(answer == null ? "" : SubscribeNetService.Write(answer));
            context.Response.StatusCode = (int)status;
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.OutputStream.Close();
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
