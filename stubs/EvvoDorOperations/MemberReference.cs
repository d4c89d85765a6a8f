// Part of the stand-in for the FlexNet Operations SubscribeNet web service: a type of its client proxy.

namespace Welrotec.Web.Logic.Services.Operators.EvvoDorOperations
{
    /// <summary>
    /// A reference to a member of an account.
    /// </summary>
    public class MemberReference
    {
        public string Email { get; set; }
    }
}
