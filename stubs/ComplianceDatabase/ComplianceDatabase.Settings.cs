// Stand-in for the product's SQL Server compliance database (part of the database stand-in in
// stubs/ComplianceDatabase): the stored procedures and views of the tenant's and the operators' settings,
// the hardware thresholds, the cookie consents and the alerts.
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;
using GalveTix.Compliance.Security.Common;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.Beacons;
using Welrotec.Web.Data.ViewModels.SystemHealth;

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
            // The view dbo.CurrentCultureType: the language of the connection.
            XpoSession.RegisterView(session => new[] { new CurrentCultureType { CultureType = ConnectionCulture(session) } });
            XpoSession.RegisterProcedure("dbo.GetOperatorTenantDefaultCurrencyID", (session, args) =>
                new[]
                {
                    new Dictionary<string, object>
                    {
                        { "OperatorCurrencyID", AsInt(OperatorSettingValue(session, c_CurrencySettingNameID)) },
                        { "TenantCurrencyID", TenantSettingInt(session, c_CurrencySettingNameID) }
                    }
                });
            XpoSession.RegisterProcedure("dbo.EcmSettingsGet", (session, args) => EcmSettingsGet(session, (string)args[0]));
            XpoSession.RegisterProcedure("dbo.EcmSettingsSet", (session, args) => EcmSettingsSet(session, (string)args[0], (string)args[1], (string)args[2]));
            // The view dbo.CurrencyI18N: the currencies, each with its title.
            XpoSession.RegisterView(session => session.Query<Currency>().AsEnumerable()
                .Select(c => new CurrencyI18N
                {
                    CurrencyID = c.CurrencyID,
                    CurrencyResourceID = c.CurrencyResourceID,
                    DefaultValue = Currency.GetCurrencyTitle(c.CurrencyName, c.CurrencyResourceID),
                    IsActive = c.IsActive
                }));
            // The view of the hardware thresholds: the predefined searches with their amber thresholds.
            XpoSession.RegisterView(session => session.Query<CompliancePredefinedSearch>().AsEnumerable()
                .Select(p => new ThresholdListModel
                {
                    CompliancePredefinedSearchID = p.CompliancePredefinedSearchID,
                    SearchName = p.SearchName,
                    AmberThreshold = p.AmberThreshold
                }));
            // The view of the cookies with the signed-in operator's consent to each: a necessary cookie is
            // always allowed, an optional one where the operator has allowed it.
            XpoSession.RegisterView(session => OperatorCookieConsents(session));
            // The view dbo.AlertView: the alerts, each with its type's name and its message, the argument put in.
            XpoSession.RegisterView(session =>
                (from a in session.Query<Alert>().AsEnumerable()
                 join t in session.Query<AlertType>().AsEnumerable() on a.AlertTypeID equals t.AlertTypeID
                 select new AlertView
                 {
                     AlertID = a.AlertID,
                     AlertTypeID = a.AlertTypeID,
                     AlertTypeName = t.Name,
                     AlertMessage = t.Message != null && a.MessageArgument != null ? String.Format(t.Message, a.MessageArgument) : t.Message,
                     Ignored = a.Ignored,
                     CreationDate = a.CreationDate
                 }).ToList());
            // The view of the active servers that count against the product activation's limit: the active
            // computers whose operating system is a server edition (as dbo.IsServerOperatingSystem tells).
            XpoSession.RegisterView(session => session.Query<ComplianceComputer>().AsEnumerable()
                .Where(c => c.ComplianceComputerStatusID == (int)ComplianceComputerStatus.Active
                    && c.OperatingSystem != null && c.OperatingSystem.IndexOf("server", StringComparison.OrdinalIgnoreCase) >= 0)
                .Select(c => new FNMPActiveServersListModel { ComplianceComputerID = c.ComplianceComputerID, ComputerName = c.ComputerName, OperatingSystem = c.OperatingSystem })
                .ToList());
        }

        private static IEnumerable<OperatorCookieConsentModel> OperatorCookieConsents(XpoSession session)
        {
            int? operatorID = CurrentOperatorID(session);
            List<ComplianceOperatorCookieConsent> consents = session.Query<ComplianceOperatorCookieConsent>()
                .Where(c => c.ComplianceOperatorID == operatorID).ToList();
            return session.Query<Cookie>().AsEnumerable()
                .Select(c => new OperatorCookieConsentModel
                {
                    CookieID = c.CookieID,
                    Name = c.Name,
                    CookieType = c.CookieTypeID,
                    IsAllowed = c.CookieTypeID == (int)CookieTypeEnums.Necessary || consents.Any(cc => cc.CookieID == c.CookieID && cc.IsAllowed)
                })
                .ToList();
        }

        /// <summary>
        /// dbo.EcmSettingsGet: the signed-in operator's settings document under the key.
        /// </summary>
        private static IEnumerable<IDictionary<string, object>> EcmSettingsGet(XpoSession session, string key)
        {
            int? operatorID = CurrentOperatorID(session);
            return session.Query<EcmSetting>()
                .Where(s => s.ComplianceOperatorID == operatorID && s.SettingKey == key)
                .AsEnumerable()
                .Select(s => (IDictionary<string, object>)new Dictionary<string, object>
                {
                    { "SettingType", s.SettingType },
                    { "SettingValueString", s.SettingValueString }
                })
                .ToList();
        }

        /// <summary>
        /// dbo.EcmSettingsSet: stores the signed-in operator's settings document under the key; an empty
        /// document removes it.
        /// </summary>
        private static object EcmSettingsSet(XpoSession session, string key, string settingType, string xml)
        {
            int operatorID = CurrentOperatorID(session) ?? 0;
            EcmSetting setting = session.Query<EcmSetting>().FirstOrDefault(s => s.ComplianceOperatorID == operatorID && s.SettingKey == key);
            if (xml == null)
            {
                if (setting != null)
                {
                    session.Delete(setting);
                }
                return null;
            }
            if (setting == null)
            {
                setting = new EcmSetting { ComplianceOperatorID = operatorID, SettingKey = key };
            }
            setting.SettingType = settingType;
            setting.SettingValueString = xml;
            session.Save(setting);
            return null;
        }

        /// <summary>
        /// dbo.CurrencyRateInfoGetUserDefault: the latest rate, from before now, of the currency given, else
        /// of the operator's currency, else of the tenant's.
        /// </summary>
        internal static CurrencyRateInfo CurrencyRateInfoGetUserDefault(XpoSession session, int? currencyID)
        {
            int? defaultCurrencyID = currencyID ?? SettingInt(session, c_CurrencySettingNameID);
            return session.Query<CurrencyRateInfo>()
                .Where(r => r.CurrencyID == defaultCurrencyID && r.EffectiveDate <= DateTime.Now)
                .OrderByDescending(r => r.EffectiveDate)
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
        /// The tenant's setting, as a number; null where it has none.
        /// </summary>
        private static int? TenantSettingInt(XpoSession session, int settingNameID)
        {
            return AsInt(TenantSettingValue(session, settingNameID));
        }

        /// <summary>
        /// The signed-in operator's setting, else the tenant's, as a number.
        /// </summary>
        private static int? SettingInt(XpoSession session, int settingNameID)
        {
            return AsInt(OperatorSettingValue(session, settingNameID) ?? TenantSettingValue(session, settingNameID));
        }

        /// <summary>
        /// The language of the connection: the signed-in operator's saved language, else the thread's.
        /// </summary>
        internal static string ConnectionCulture(XpoSession session)
        {
            return OperatorSettingValue(session, c_CultureSettingNameID) ?? CultureInfo.CurrentUICulture.Name;
        }

        /// <summary>
        /// The signed-in operator's own setting; null where the operator has none.
        /// </summary>
        private static string OperatorSettingValue(XpoSession session, int settingNameID)
        {
            int? operatorID = CurrentOperatorID(session);
            return session.Query<OperatorTenantSetting>()
                .Where(s => s.ComplianceOperatorID == operatorID && s.SettingNameID == settingNameID)
                .Select(s => s.SettingValue)
                .FirstOrDefault();
        }

        /// <summary>
        /// The tenant's setting; null where it has none.
        /// </summary>
        private static string TenantSettingValue(XpoSession session, int settingNameID)
        {
            return session.Query<ComplianceTenantSetting>().Where(s => s.SettingNameID == settingNameID).Select(s => s.SettingValue).FirstOrDefault();
        }

        /// <summary>
        /// The setting's value as a number; null where it is none.
        /// </summary>
        private static int? AsInt(string value)
        {
            int result;
            return Int32.TryParse(value, out result) ? result : (int?)null;
        }

        private static IEnumerable<IDictionary<string, object>> Row(string column, object value)
        {
            return new[] { new Dictionary<string, object> { { column, value } } };
        }

        private const string c_FNMEASourceType = "FNMEA";
        private const string c_DataPlatformSourceType = "DataPlatform";

        /// <summary>
        /// The views of the system health page, each computed from the stored rows.
        /// </summary>
        private static void RegisterSystemHealth()
        {
            // The inventory data feeds: the connections that are not test connections.
            XpoSession.RegisterView(session => session.Query<ComplianceConnection>().Where(c => !c.TestConnection).ToList()
                .Select(c => new InventoryDataFeed
                {
                    ComplianceConnectionID = c.ComplianceConnectionID,
                    ConnectionName = c.ConnectionName,
                    SourceTypeInternal = c.SourceType,
                    LastImportEnded = c.LastImportEnded
                }));
            // The licence reconcile: when a complete measurement last ended successfully.
            XpoSession.RegisterView(session => new[]
            {
                new LicenseReconcileHealthStatusModel
                {
                    LastSuccessful = session.Query<LicenseMeasurement>().Where(m => !m.IsPartial && m.Success && m.MeasurementEndTimeNullable != null).ToList()
                        .Max(m => m.MeasurementEndTimeNullable)
                }
            });
            // The beacons' issues: the enabled beacons not in contact for a day.
            XpoSession.RegisterView(session =>
            {
                DateTime contactedSince = DateTime.UtcNow.AddDays(-1);
                return session.Query<Beacon>().Where(b => b.BeaconStatus).ToList()
                    .Where(b => b.LastKnownActivityTimeNullable == null || b.LastKnownActivityTimeNullable < contactedSince)
                    .Select(b => new BeaconIssueListModel { BeaconID = b.BeaconID, BeaconName = b.BeaconName, LastKnownActivityTime = b.LastKnownActivityTimeNullable });
            });
            // The FNMEA agents' report log rotation: the FNMEA connections and when they last imported.
            XpoSession.RegisterView(session => session.Query<ComplianceConnection>().Where(c => c.SourceType == c_FNMEASourceType).ToList()
                .Select(c => new FNMEAAgentWidgetReportLogRotationStatusListModel
                {
                    ComplianceConnectionID = c.ComplianceConnectionID,
                    AgentName = c.ConnectionName,
                    LastReportDate = c.LastImportEnded
                }));
            // The content libraries: the last import of each.
            XpoSession.RegisterView(session => LastLibraryImport(session, "ARL")
                .Select(i => new ARLStatusWidgetModel { SoftwareRecognitionImportID = i.SoftwareRecognitionImportID, ARLVersion = i.Version, UpdatedAt = i.UpdatedAt, IsSuccess = i.IsSuccess }));
            XpoSession.RegisterView(session => LastLibraryImport(session, "PURL").Select(i => new PURLWidgetModel { Version = i.Version, UpdateDate = i.UpdatedAt }));
            XpoSession.RegisterView(session => LastLibraryImport(session, "SKU").Select(i => new SKUWidgetModel { Version = i.Version, UpdateDate = i.UpdatedAt }));
            // The business data inputs: the business imports by name, with when each last completed.
            XpoSession.RegisterView(session => session.Query<TaskExecutionStatus>().Where(t => t.TaskType == c_BusinessImportTaskType).ToList()
                .GroupBy(t => t.TaskName)
                .OrderBy(g => g.Key)
                .Select(g => new BusinessDataInputs { Name = g.Key, LastCompleted = g.Max(t => t.DateCompleted) }));
            // The data platform: whether a data platform connection is configured and when one last imported; always one row.
            XpoSession.RegisterView(session =>
            {
                var connections = session.Query<ComplianceConnection>().Where(c => c.SourceType == c_DataPlatformSourceType && !c.TestConnection).ToList();
                return new[] { new DataPlatformWidgetModel { IsConfigured = connections.Any(), LastImportEnded = connections.Max(c => c.LastImportEnded) } };
            });
            // The issues that imports left unresolved, with their connections, and how many there are.
            XpoSession.RegisterView(session => ImportResolverErrors(session));
            XpoSession.RegisterView(session => new[] { new ImportResolverErrorWidgetModel { ErrorCount = session.Query<ImportValidationIssue>().Count() } });
        }

        /// <summary>
        /// The last import of the content library, if any.
        /// </summary>
        private static IEnumerable<SoftwareRecognitionImport> LastLibraryImport(XpoSession session, string library)
        {
            return session.Query<SoftwareRecognitionImport>().Where(i => i.Library == library).ToList()
                .OrderByDescending(i => i.UpdatedAt).ThenByDescending(i => i.SoftwareRecognitionImportID).Take(1);
        }

        private static List<ImportResolverErrorModel> ImportResolverErrors(XpoSession session)
        {
            Dictionary<int, string> connections = session.Query<ComplianceConnection>().ToList().ToDictionary(c => c.ComplianceConnectionID, c => c.ConnectionName);
            return session.Query<ImportValidationIssue>().ToList().Select(i => new ImportResolverErrorModel
            {
                ImportValidationIssueID = i.ImportValidationIssueID,
                ComplianceConnectionID = i.ComplianceConnectionID,
                ConnectionName = connections.ContainsKey(i.ComplianceConnectionID) ? connections[i.ComplianceConnectionID] : null,
                Issue = i.Issue
            }).ToList();
        }
    }
}
