using System;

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
    }
}
