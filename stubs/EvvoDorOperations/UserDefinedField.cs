// Part of the stand-in for the FlexNet Operations SubscribeNet web service: a type of its client proxy.

namespace Welrotec.Web.Logic.Services.Operators.EvvoDorOperations
{
    /// <summary>
    /// A user-defined field: a code and its value.
    /// </summary>
    public class UserDefinedField
    {
        public string code { get; set; }

        public string Value { get; set; }
    }
}
