
namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The file evidence links of an application that a save makes, changes or removes.
    /// </summary>
    public class FileEvidenceExistenceRuleInfo
    {
        public FileEvidenceSoftwareTitleLinkInfoCollection FileEvidenceSoftwareTitleLinks { get; set; }
    }
}
