namespace GalveTix.Compliance.Logic.Core.API
{
    /// <summary>
    /// The properties of an installer evidence, as the core logic loads and saves them.
    /// </summary>
    public class InstallerEvidencePropertyAdapter
    {
        public int InstallerEvidenceID { get; set; }

        public string DisplayName { get; set; }

        public string Version { get; set; }

        public string Publisher { get; set; }

        public int InstallerEvidenceTypeID { get; set; }
    }
}
