// Part of the stand-in for the FlexNet Operations SubscribeNet web service: a type of its client proxy.
using System;
using System.ComponentModel;

namespace Welrotec.Web.Logic.Services.Operators.EvvoDorOperations
{
    /// <summary>
    /// The outcome of an asynchronous Get call.
    /// </summary>
    public class GetCompletedEventArgs : AsyncCompletedEventArgs
    {
        public GetCompletedEventArgs(Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
        }
    }
}
