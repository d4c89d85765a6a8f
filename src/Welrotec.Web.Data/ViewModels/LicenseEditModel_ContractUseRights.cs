namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// Part of LicenseEditModel: contract use rights.
    /// </summary>
    public class LicenseEditModel_ContractUseRights
    {
    }
}
