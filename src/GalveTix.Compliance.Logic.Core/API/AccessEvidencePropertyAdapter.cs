namespace GalveTix.Compliance.Logic.Core.API
{
    /// <summary>
    /// The properties of an access evidence, as the core logic loads and saves them.
    /// </summary>
    public class AccessEvidencePropertyAdapter
    {
        public int AccessEvidenceID { get; set; }

        public string DisplayName { get; set; }

        public string Version { get; set; }

        public string Edition { get; set; }

        public string Publisher { get; set; }
    }
}
