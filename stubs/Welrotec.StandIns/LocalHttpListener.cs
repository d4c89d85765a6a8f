// The HTTP server under the stand-ins for web services that can't be had here (the FNMEA data server, the Oracle
// option feature-usage API, the SubscribeNet web service and the Technopedia catalogue): it starts listening on
// a 127.0.0.1 address once per process and hands each request, one after another on its own thread, to the
// stand-in's handler, which reads the request and writes its answer with ReadBody and Reply.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace Welrotec.StandIns
{
    /// <summary>
    /// An HTTP listener on 127.0.0.1, started once, that hands each request to a handler.
    /// </summary>
    public sealed class LocalHttpListener
    {
        private readonly object m_Lock = new object();
        private readonly string m_Name;
        private readonly Action<HttpListenerContext> m_Handler;
        private HttpListener m_Listener;
        private Uri m_Address;

        /// <summary>
        /// A listener, not yet started, named <paramref name="name"/> (the name of its thread) that hands each
        /// request to <paramref name="handler"/>.
        /// </summary>
        public LocalHttpListener(string name, Action<HttpListenerContext> handler)
        {
            m_Name = name;
            m_Handler = handler;
        }

        /// <summary>
        /// The address the listener was started at; null before it is started.
        /// </summary>
        public Uri Address
        {
            get
            {
                lock (m_Lock)
                {
                    return m_Address;
                }
            }
        }

        /// <summary>
        /// Starts answering at the address's host and port (an http://127.0.0.1:port/ address), once: a later call
        /// does nothing, unless the start failed (the port in use), when it tries again. An address on another host
        /// is refused with an ArgumentException naming <paramref name="parameterName"/>.
        /// </summary>
        public void EnsureStarted(string address, string parameterName)
        {
            lock (m_Lock)
            {
                if (m_Listener != null)
                {
                    return;
                }
                var uri = new Uri(address);
                if (uri.Host != "127.0.0.1")
                {
                    throw new ArgumentException("The stand-in answers on 127.0.0.1 only, not on " + uri.Host + ".", parameterName);
                }
                var listener = new HttpListener();
                listener.Prefixes.Add(uri.GetLeftPart(UriPartial.Authority) + "/");
                listener.Start();
                m_Listener = listener;
                m_Address = uri;
                var thread = new Thread(Serve) { IsBackground = true, Name = m_Name };
                thread.Start();
            }
        }

        /// <summary>
        /// The body of the request, read as UTF-8.
        /// </summary>
        public static string ReadBody(HttpListenerContext context)
        {
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Answers the request with the status and the body (UTF-8, of the content type given) and closes the answer.
        /// </summary>
        public static void Reply(HttpListenerContext context, HttpStatusCode status, string contentType, string body)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = (int)status;
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.OutputStream.Close();
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = m_Listener.GetContext();
                }
                catch (HttpListenerException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                m_Handler(context);
            }
        }
    }
}
