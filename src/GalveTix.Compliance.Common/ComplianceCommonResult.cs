namespace GalveTix.Compliance.Common
{
    public class ComplianceCommonResult
    {
    }
}
