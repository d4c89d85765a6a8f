namespace Welrotec.Import.Services.Utils
{
    /// <summary>
    /// The answer of the Technopedia catalog service for a hardware model.
    /// </summary>
    public class TechnopediaResponse
    {
        public TechnopediaComputer Computer { get; set; }

        public string Owner { get; set; }
    }
}
