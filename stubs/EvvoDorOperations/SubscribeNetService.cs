// Stand-in for the FlexNet Operations SubscribeNet web service (its client proxy, SubscribeNetService): each
// call is sent as a small XML POST (a SubscribeNetCall, with the session header) to Url, where the HTTP
// stand-in SubscribeNetListener answers it (a SubscribeNetAnswer). A call the service refuses throws.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml.Serialization;

namespace Welrotec.Web.Logic.Services.Operators.EvvoDorOperations
{
    /// <summary>
    /// The client of the SubscribeNet web service.
    /// </summary>
    public class SubscribeNetService : IDisposable
    {
        internal static readonly Type[] ObjectTypes = { typeof(Account), typeof(AccountReference), typeof(AccountMembersReference), typeof(Member) };

        public string Url { get; set; }

        public SessionHeader SessionHeaderValue { get; set; }

        /// <summary>
        /// Signs in; the session ID, or null where the service gives none.
        /// </summary>
        public string Login(string username, string password, string partnerCode)
        {
            return Send(new SubscribeNetCall { Operation = "Login", Username = username, Password = password, PartnerCode = partnerCode }).SessionID;
        }

        public void Logout()
        {
            Send(new SubscribeNetCall { Operation = "Logout" });
            SessionHeaderValue = null;
        }

        public SubscribeNetObject Get(SubscribeNetObject reference)
        {
            SubscribeNetObject[] found = Send(new SubscribeNetCall { Operation = "Get", Object = reference }).Objects;
            return found == null || found.Length == 0 ? null : found[0];
        }

        public SubscribeNetObject[] Find(SubscribeNetObject reference)
        {
            return Send(new SubscribeNetCall { Operation = "Find", Object = reference }).Objects;
        }

        public void Dispose()
        {
        }

        private SubscribeNetAnswer Send(SubscribeNetCall call)
        {
            call.SessionHeader = SessionHeaderValue;
            using (var web = new WebClient { Encoding = Encoding.UTF8 })
            {
                web.Headers[HttpRequestHeader.ContentType] = "text/xml; charset=utf-8";
                string answer = web.UploadString(Url, "POST", Write(call));
                return Read<SubscribeNetAnswer>(answer);
            }
        }

        internal static string Write<T>(T value)
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(typeof(T), ObjectTypes).Serialize(writer, value);
                return writer.ToString();
            }
        }

        internal static T Read<T>(string xml)
        {
            using (var reader = new StringReader(xml))
            {
                return (T)new XmlSerializer(typeof(T), ObjectTypes).Deserialize(reader);
            }
        }
    }

    /// <summary>
    /// A call to the SubscribeNet web service: the operation, the session header and the call's arguments.
    /// </summary>
    public class SubscribeNetCall
    {
        public string Operation { get; set; }

        public SessionHeader SessionHeader { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        public string PartnerCode { get; set; }

        public SubscribeNetObject Object { get; set; }
    }

    /// <summary>
    /// The answer to a SubscribeNetCall: the session signed in to, or the objects found.
    /// </summary>
    public class SubscribeNetAnswer
    {
        public string SessionID { get; set; }

        public SubscribeNetObject[] Objects { get; set; }
    }
}
