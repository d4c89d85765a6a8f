namespace Welrotec.Web.Core.Models
{
    /// <summary>
    /// The description of a view model class that <see cref="Conversion.GetViewModel"/> gives.
    /// </summary>
    public class ViewModelDescription : IViewModel
    {
        public ViewModelDescription(string displayPropertyName)
        {
            DisplayPropertyName = displayPropertyName;
        }

        public string DisplayPropertyName { get; private set; }
    }
}
