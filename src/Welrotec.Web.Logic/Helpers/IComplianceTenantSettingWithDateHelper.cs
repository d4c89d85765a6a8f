using System;

namespace Welrotec.Web.Logic.Helpers
{
    //Helper interface to complement the ComplianceTenantSetting API with a Nullable DateTime UTC version 
    public interface IComplianceTenantSettingWithDateHelper
    {
        /// <summary>
        /// Gets DateTime from Setting value string in format of "yyyyMMdd'T'HH:mm:ss"
        /// </summary>
        /// <param name="settingNameId">The setting name identifier.</param>
        /// <returns></returns>
        DateTime? GetDateFromSetting(int settingNameId);

        /// <summary>
        /// Gets DateTime from Setting value or if null UTC Now
        /// </summary>
        /// <param name="settingNameId">The setting name identifier.</param>
        /// <returns></returns>
        DateTime GetDateFromSettingOrUTCNow(int settingNameId);

        /// <summary>
        /// Gets DateTime from Setting value or if null, current first date of the quarter in UTC
        /// </summary>
        /// <param name="settingNameId">The setting name identifier.</param>
        /// <returns></returns>
        DateTime GetDateFromSettingOrFirstDateOfTheQuarterInUTC(int settingNameId);
    }
}
