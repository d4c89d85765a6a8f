
namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The language of the user interface for the signed-in operator.
    /// </summary>
    public class CurrentCultureType
    {
        public string CultureType { get; set; }
    }
}
