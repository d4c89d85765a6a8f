// Part of the stand-in for the FlexNet Operations SubscribeNet web service: a type of its client proxy.

namespace Welrotec.Web.Logic.Services.Operators.EvvoDorOperations
{
    /// <summary>
    /// A reference to an account.
    /// </summary>
    public class AccountReference : SubscribeNetObject
    {
        public string ID { get; set; }

        public string ValbevoID { get; set; }
    }
}
