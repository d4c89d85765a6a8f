// Part of the stand-in for the FlexNet Operations SubscribeNet web service: a type of its client proxy.

namespace Welrotec.Web.Logic.Services.Operators.EvvoDorOperations
{
    /// <summary>
    /// A member of an account.
    /// </summary>
    public class Member : SubscribeNetObject
    {
        public bool? AdminPrivilege { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string JobTitle { get; set; }

        public MemberReference Reference { get; set; }

        public string MemberNote { get; set; }

        public UserDefinedField[] UserDefinedField { get; set; }
    }
}
