// Part of the stand-in for the FlexNet Operations SubscribeNet web service: a type of its client proxy.

namespace Welrotec.Web.Logic.Services.Operators.EvvoDorOperations
{
    /// <summary>
    /// An account.
    /// </summary>
    public class Account : SubscribeNetObject
    {
        public string AccountName { get; set; }

        public AccountReference Reference { get; set; }

        public UserDefinedField[] UserDefinedField { get; set; }
    }
}
