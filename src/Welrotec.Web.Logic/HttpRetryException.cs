/*
 * An exception type with no message or data of its own.
 */
using System;

namespace Welrotec.Web.Logic
{
    public class HttpRetryException : Exception
    {
        public HttpRetryException()
            : base() { }
    }
}
