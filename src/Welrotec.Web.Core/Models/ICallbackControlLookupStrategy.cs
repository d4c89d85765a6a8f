namespace Welrotec.Web.Core.Models
{
    /// <summary>
    /// Finds the entries of a callback control, a drop-down that asks for its entries a page at a time as the user types.
    /// </summary>
    public interface ICallbackControlLookupStrategy
    {
        /// <summary>
        /// The binder that gives the control its entries, for the data that the control names (such as a column name).
        /// </summary>
        ICallbackControlDevExpressListBinder GetDataBinder(object data);
    }
}
