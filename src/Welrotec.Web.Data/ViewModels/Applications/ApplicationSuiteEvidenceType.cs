namespace Welrotec.Web.Data.ViewModels.Applications
{
    /// <summary>
    /// Whether an application is a suite recognised from its member applications, a member of suites, or neither.
    /// </summary>
    public enum ApplicationSuiteEvidenceType
    {
        NotSuite = 0,
        IsSuiteMember = 1,
        SuiteEvidence = 2
    }
}
