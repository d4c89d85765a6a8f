namespace GalveTix.Compliance.Logic.Core.API.CustomView
{
    /// <summary>
    /// How a column of a custom view (report) maps onto the column of its search type: its name, relation path and type.
    /// </summary>
    public class CustomViewColumnMapping
    {
    }
}
