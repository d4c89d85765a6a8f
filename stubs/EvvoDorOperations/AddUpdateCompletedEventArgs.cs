// Part of the stand-in for the FlexNet Operations SubscribeNet web service: a type of its client proxy.
using System;
using System.ComponentModel;

namespace Welrotec.Web.Logic.Services.Operators.EvvoDorOperations
{
    /// <summary>
    /// The outcome of an asynchronous AddUpdate call.
    /// </summary>
    public class AddUpdateCompletedEventArgs : AsyncCompletedEventArgs
    {
        public AddUpdateCompletedEventArgs(Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
        }
    }
}
