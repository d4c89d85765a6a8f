// Part of the stand-in for the FlexNet Operations SubscribeNet web service: a type of its client proxy.

namespace Welrotec.Web.Logic.Services.Operators.EvvoDorOperations
{
    /// <summary>
    /// A reference to the members of an account.
    /// </summary>
    public class AccountMembersReference : SubscribeNetObject
    {
        public string ID { get; set; }

        public bool ActiveOnly { get; set; }
    }
}
