// Stand-in for the product's SQL Server compliance database (part of the database stand-in in
// stubs/ComplianceDatabase): the stored procedures of the tenant's and the operators' settings.
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.Impl.API
{
    public static partial class ComplianceDatabase
    {
        private const int c_TimezoneSettingNameID = TenantSetting.GalveTix_Tenant_Timezone;
        private const int c_CurrencySettingNameID = TenantSetting.GalveTix_Tenant_Currency;

        private static void RegisterSettings()
        {
            XpoSession.RegisterProcedure("dbo.GetOperatorTenantDefaultTimezoneID", (session, args) =>
                Row("TimezoneID", DefaultTimezone(session).TimezoneID));
            XpoSession.RegisterProcedure("dbo.GetOperatorTenantDefaultTimezoneTypeID", (session, args) =>
                Row("TimezoneTypeID", DefaultTimezone(session).TimezoneTypeID));
            // The view dbo.CurrentCultureType: the language of the connection, which the web application
            // sets from the signed-in operator's choice.
            XpoSession.RegisterView(session => new[] { new CurrentCultureType { CultureType = CultureInfo.CurrentUICulture.Name } });
        }

        /// <summary>
        /// dbo.CurrencyRateInfoGetUserDefault: the latest rate, from before now, of the currency given, else
        /// of the operator's currency, else of the tenant's.
        /// </summary>
        internal static CurrencyRateInfo CurrencyRateInfoGetUserDefault(XpoSession session, int? currencyID)
        {
            int? defaultCurrencyID = currencyID ?? SettingInt(session, c_CurrencySettingNameID);
            return session.Query<CurrencyRate>()
                .Where(r => r.CurrencyID == defaultCurrencyID && r.EffectiveDate <= DateTime.Now)
                .OrderByDescending(r => r.EffectiveDate)
                .Select(r => new CurrencyRateInfo { CurrencyRateID = r.CurrencyRateID, CurrencyID = r.CurrencyID, Rate = (decimal)r.Rate, EffectiveDate = r.EffectiveDate })
                .FirstOrDefault();
        }

        /// <summary>
        /// The signed-in operator's time zone, else the tenant's.
        /// </summary>
        private static TimezoneType DefaultTimezone(XpoSession session)
        {
            int? timezoneTypeID = SettingInt(session, c_TimezoneSettingNameID);
            TimezoneType timezone = session.Query<TimezoneType>().FirstOrDefault(t => t.TimezoneTypeID == timezoneTypeID);
            if (timezone == null)
            {
                throw new InvalidOperationException("Neither the operator nor the tenant has a time zone.");
            }
            return timezone;
        }

        /// <summary>
        /// The signed-in operator's setting, else the tenant's, as a number.
        /// </summary>
        private static int? SettingInt(XpoSession session, int settingNameID)
        {
            int? operatorID = CurrentOperatorID(session);
            string value = session.Query<OperatorTenantSetting>()
                .Where(s => s.ComplianceOperatorID == operatorID && s.SettingNameID == settingNameID)
                .Select(s => s.SettingValue)
                .FirstOrDefault()
                ?? session.Query<ComplianceTenantSetting>().Where(s => s.SettingNameID == settingNameID).Select(s => s.SettingValue).FirstOrDefault();
            int result;
            return Int32.TryParse(value, out result) ? result : (int?)null;
        }

        private static IEnumerable<IDictionary<string, object>> Row(string column, object value)
        {
            return new[] { new Dictionary<string, object> { { column, value } } };
        }
    }
}
