using System;
using System.Globalization;
using System.Linq;
using GalveTix.Compliance.Database.API;

namespace Welrotec.Web.Logic.Helpers
{
    public class ComplianceTenantSettingWithDateHelper: ComplianceTenantSettingHelper, IComplianceTenantSettingWithDateHelper
    {
        private const string DateTimeFormat = "yyyyMMdd";
        /// <summary>
        /// Timezone setting id. It is always loaded so ConvertFromTenantTimezoneToUTC works
        /// whatever ids the caller asked for.
        /// </summary>
        private const int TimezoneSettingNameId = 138;

        /// <summary>
        /// Gets the settings and the TimezoneID is always included.
        /// </summary>
        /// <param name="databaseLayer">The database layer.</param>
        /// <param name="settingIdsToLoad">An id array of the specific settings to get.</param>
        public ComplianceTenantSettingWithDateHelper(IComplianceDatabaseLayer databaseLayer, int[] settingIdsToLoad)
            : base(databaseLayer, InjectTimezoneSettinNameId(settingIdsToLoad))
        {
        }

        /// <summary>
        /// Ensures the Timezone setting is included in the list of settings to load.
        /// </summary>
        /// <param name="settingIdsToLoad">An id array of the specific settings to get.</param>
        /// <returns>An id array of the specific settings to get with TimezoneID included if it wasn't there.</returns>
        private static int[] InjectTimezoneSettinNameId(int[] settingIdsToLoad)
        {
            // settingIdsToLoad must not be null here; Enumerable.Contains throws on a null source.
            if (settingIdsToLoad.Contains(TimezoneSettingNameId))
            {
                return settingIdsToLoad;
            }
            else
            {
                var updated_settingIdsToLoad = settingIdsToLoad.ToList();
                updated_settingIdsToLoad.Add(TimezoneSettingNameId);
                return updated_settingIdsToLoad.ToArray();
            }
        }

        /// <summary>
        /// Returns a date instance if the setting is a valid date, else it returns null.
        /// </summary>
        /// <param name="settingNameId">The name of the setting.</param>
        public DateTime? GetDateFromSetting(int settingNameId)
        {
            string settingValue = GetSettingValueOrEmpty(settingNameId);
            DateTime outputDateTime;
            // Only exact eight-digit year-month-day text with no separators parses. The result is
            // midnight with Kind Unspecified.
            if (string.IsNullOrEmpty(settingValue) || !DateTime.TryParseExact(settingValue, DateTimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out outputDateTime))
            {
                return null;
            }

            return outputDateTime;
        }

        /// <summary>
        /// Gets the value of a DateTime setting.
        /// Note: If the date is invalid then it will return the current date (in UTC).
        /// </summary>
        /// <param name="settingNameId">The name of the setting.</param>
        public DateTime GetDateFromSettingOrUTCNow(int settingNameId)
        {
            DateTime? utcDateTime = GetDateFromSetting(settingNameId);
            if (utcDateTime == null)
            {
                // Unlike a parsed setting, this fallback carries the current time of day, not
                // midnight.
                return DateTime.UtcNow;
            }

            return utcDateTime.Value;
        }

        /// <summary>
        /// Gets the value of a DateTime setting.
        /// Note: If the date is invalid then it will return the first day of the current quarter (in UTC).
        /// </summary>
        /// <param name="settingNameId">The name of the setting.</param>
        public DateTime GetDateFromSettingOrFirstDateOfTheQuarterInUTC(int settingNameId)
        {
            DateTime? date = GetDateFromSetting(settingNameId);
            if (date == null)
            {
                // The fallback quarter is taken from the UTC date, not the tenant's local date.
                return (DateTimeHelper.GetFirstDateOfTheQuarterByDate(DateTime.UtcNow.Date));

            }

            return date.Value;
        }

        public DateTime? ConvertFromTenantTimezoneToUTC(DateTime date)
        {
            var timezoneId = GetSettingValueInt(TimezoneSettingNameId);
            if (timezoneId != null)
            {
                TimezoneType usertimeZoneType = _databaseLayer.TimezoneType.GetByID(timezoneId.Value);

                // date should have Kind Unspecified; a Local or Utc kind that does not match the
                // zone makes ConvertTimeToUtc throw. FindSystemTimeZoneById throws if the stored
                // id is unknown on this machine.
                return TimeZoneInfo.ConvertTimeToUtc(date, TimeZoneInfo.FindSystemTimeZoneById(usertimeZoneType.TimezoneID));
            }
            else
            {
                // With no numeric timezone setting the date is returned unchanged.
                return date;
            }
        }
    }
}
