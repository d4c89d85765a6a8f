using System.Collections.Generic;

namespace Welrotec.Web.Core.Models
{
    /// <summary>
    /// Gives a callback control its entries, as key and display name pairs.
    /// </summary>
    public interface ICallbackControlDevExpressListBinder
    {
        /// <summary>
        /// The entries from the one at the begin index to the one at the end index of those that the filter text matches.
        /// </summary>
        IList<KeyValuePair<object, string>> ItemsRequestedByFilterCondition(int beginIndex, int endIndex, string filter);

        /// <summary>
        /// The entry of the value.
        /// </summary>
        IList<KeyValuePair<object, string>> ItemRequestedByValue(object value);
    }
}
