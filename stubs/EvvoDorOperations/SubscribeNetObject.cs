// Part of the stand-in for the FlexNet Operations SubscribeNet web service: a type of its client proxy.

namespace Welrotec.Web.Logic.Services.Operators.EvvoDorOperations
{
    /// <summary>
    /// An object of the SubscribeNet service.
    /// </summary>
    public class SubscribeNetObject
    {
    }
}
