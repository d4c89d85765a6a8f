namespace Welrotec.Web.Data.ViewModels.Applications
{
    /// <summary>
    /// The kinds of evidence by which an application can be recognised.
    /// </summary>
    public enum EvidenceCapability
    {
        None = 0,
        InstallOnly = 1,
        AccessOnly = 2,
        FullDetection = 3
    }
}
