namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// An entry of a custom property's drop-down field, as its edit page lists them.
    /// </summary>
    public class CustomPropertyDropDownListItem
    {
        public string Name { get; set; }
    }
}
