namespace Welrotec.Import.Services.Utils
{
    /// <summary>
    /// A hardware model as the Technopedia catalog describes it.
    /// </summary>
    public class TechnopediaComputer
    {
        public string Model { get; set; }

        public string ModelUrl { get; set; }

        public string Product { get; set; }

        public string Title { get; set; }

        public string IntroducedAt { get; set; }

        public string IntroducedException { get; set; }

        public string ObsoleteAt { get; set; }

        public string ObsoleteException { get; set; }
    }
}
