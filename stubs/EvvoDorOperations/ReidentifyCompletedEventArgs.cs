// Part of the stand-in for the FlexNet Operations SubscribeNet web service: a type of its client proxy.
using System;
using System.ComponentModel;

namespace Welrotec.Web.Logic.Services.Operators.EvvoDorOperations
{
    /// <summary>
    /// The outcome of an asynchronous Reidentify call.
    /// </summary>
    public class ReidentifyCompletedEventArgs : AsyncCompletedEventArgs
    {
        public ReidentifyCompletedEventArgs(Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
        }
    }
}
