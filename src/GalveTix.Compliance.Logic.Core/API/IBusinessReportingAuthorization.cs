using System.Collections.Generic;
using GalveTix.Compliance.Database.API.Cognos;

namespace GalveTix.Compliance.Logic.Core.API
{
    /// <summary>
    /// The licence of the business reporting portal's roles: how many operators may hold each, and how many do.
    /// </summary>
    public interface IBusinessReportingAuthorization
    {
        IDictionary<CognosRoleType, ICognosRole> GetCognosLicenseLimits();

        IDictionary<CognosRoleType, int> GetCognosLicenseUsage();
    }
}
