using System;
using System.Linq.Expressions;

namespace Welrotec.Web.Core.Configuration
{
    /// <summary>
    /// The settings of the tenant and of the signed-in operator.
    /// </summary>
    public interface ISystemSettings
    {
        /// <summary>
        /// The server's local time as a time in the operator's time zone.
        /// </summary>
        DateTime ConvertToOperatorTimeZoneFromLocal(DateTime localTime);

        /// <summary>
        /// A UTC time as a time in the operator's time zone.
        /// </summary>
        DateTime ConvertToOperatorTimeZoneFromUTC(DateTime utcTime);

        /// <summary>
        /// The ID of the operator's time zone, else of the tenant's.
        /// </summary>
        string GetOperatorTenantDefaultTimezoneID();

        /// <summary>
        /// An operator setting by the name of its key in <see cref="ISystemSettingKeys"/>.
        /// </summary>
        T GetOperatorSetting<T>(string settingKey, T defaultValue);

        T GetOperatorSetting<T>(Expression<Func<ISystemSettingKeys, T>> settingExpression, T defaultValue);

        void SetOperatorSetting<T>(string settingKey, T settingValue);

        void SetOperatorSetting<T>(Expression<Func<ISystemSettingKeys, T>> settingExpression, T settingValue);
    }
}
