/*
 * Manages tenant-wide and per-operator settings for the web application. It saves the tenant's
 * default currency and time zone, and fills preference edit models with time zone, currency,
 * language and task-type choices before saving them back. It converts date-times between UTC, the
 * server's zone and the operator's zone through NodaTime. Keyed operator settings are grouped by a
 * settings context and loaded at most once per request into HttpContext.Items. Changes are made in
 * memory, marked as changed, and written back as XML by a stored procedure when the service is
 * disposed. Cache attributes with a scope and a tag sit on many read methods, and the save methods
 * invalidate the same tags. It also handles threshold values and cookie consent rows for the
 * current operator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using System.Web.Caching;
using System.Web.Mvc;
using System.Xml;
using System.Xml.Serialization;
using DevExpress.Xpo;
using Welrotec.Common.Logging;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Caching;
using Welrotec.Web.Core.Configuration;
using Welrotec.Web.Core.Display;
using Welrotec.Web.Core.Extensions;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Core.Navigation;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Logic.Properties;
using Welrotec.Web.Logic.Services.TaskExecutionStatus;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Security.Common;
using GalveTix.Database.API;
using NodaTime;

namespace Welrotec.Web.Logic.Services.SystemSettings
{
    /// <summary>
    /// Dispose is implemented explicitly so that ending the service's lifetime runs
    /// FlushOperatorSettings. Without a Dispose call, values given to SetOperatorSetting stay only
    /// in the request's HttpContext.Items and are never stored.
    /// </summary>
    public class SystemSettingsService : LogicServiceBase<ISystemSettingsService>, ISystemSettingsService, ISystemSettings, IDisposable
    {
        /// <summary>
        /// GetOperatorSettings uses prefix + full context key as its cache key, and
        /// SaveOperatorSettings passes the same string when it invalidates, so both must build it
        /// the same way.
        /// </summary>
        private const string c_EcmSettingsCacheKeyPrefix = "SystemSettingsService_EcmSettings_";
        private const string c_OperatorSettingsContextPrefix = "ctx://";
        /// <summary>
        /// HttpContext.Items key for the dictionary of context key to loaded settings. Being
        /// request-scoped, each request loads its own copies.
        /// </summary>
        private const string c_OperatorSettings = "SystemSettingService.OperatorSettings";
        /// <summary>
        /// HttpContext.Items key for the set of full context keys whose settings were changed in
        /// this request and must be written on flush.
        /// </summary>
        private const string c_ChangedOperatorSettings = "SystemSettingService.ChangedOperatorSettings";

        /// <summary>
        /// One operator setting as it is serialized. A List&lt;Setting&gt; goes through
        /// XmlSerializer as one element per setting, with Key and Value as attributes. That list is
        /// what the settings stored procedures read and write.
        /// </summary>
        public class Setting
        {
            [XmlAttribute]
            public string Key { get; set; }

            [XmlAttribute]
            public string Value { get; set; }

        }

        /// <summary>
        /// Result row shape for GetObjectsFromSproc; its property matches the column returned by
        /// the time zone type procedure.
        /// </summary>
        [PersistentAttribute]
        private class OperatorTenantSettingTimezoneTypeID
        {
            public int TimezoneTypeID { get; set; }
        }

        /// <summary>
        /// Row shape for the procedure whose TimezoneID string is later passed to the BCL zone
        /// provider in ConvertTime.
        /// </summary>
        [PersistentAttribute]
        private class OperatorTenantSettingTimezoneID
        {
            public string TimezoneID { get; set; }
        }

        /// <summary>
        /// Either ID may be null. SetModelForEdit uses the operator value first and falls back to
        /// the tenant value.
        /// </summary>
        [PersistentAttribute]
        private class OperatorTenantSettingCurrency
        {
            public int? OperatorCurrencyID { get; set; }
            public int? TenantCurrencyID { get; set; }
        }

        /// <summary>
        /// SettingValueString holds the XML of a List&lt;Setting&gt;, which GetOperatorSettings
        /// deserializes.
        /// </summary>
        [PersistentAttribute]
        private class OperatorSettingGet
        {
            public string SettingType { get; set; }
            public string SettingValueString { get; set; }
        }

        private static readonly ILogger log;

        /// <summary>
        /// ASP.NET cache given to the constructor. Operator settings are read from it through the
        /// Get extension, and the save methods invalidate entries by scope and tag.
        /// </summary>
        private Cache m_Cache;

        /// <summary>
        /// Tick bounds set in the static constructor. ConvertTime returns any value outside them
        /// unchanged.
        /// </summary>
        private static readonly long _minTicksForConversion;
        private static readonly long _maxTicksForConversion;

        static SystemSettingsService()
        {
            log = LogManager.GetLogger<SystemSettingsService>();

            // A missing BCL zone falls back to a fixed offset: +14 hours here and -12 hours for
            // the dateline zone on the next line.
            var tongaTimeZone = NodaTime.DateTimeZoneProviders.Bcl.GetZoneOrNull("Tonga Standard Time") ?? DateTimeZone.ForOffset(Offset.FromHours(14)); // Used because it has the max offset
            var daetlineTimeZone = NodaTime.DateTimeZoneProviders.Bcl.GetZoneOrNull("Dateline Standard Time") ?? DateTimeZone.ForOffset(Offset.FromHours(-12));// Used because it has the min offset
            // Buffer is the largest offset minus the smallest. With the fallback offsets that is
            // 14 - (-12) = 26 hours, or 936,000,000,000 ticks. The range then shrinks by that
            // amount at both ends, so shifting any value inside it by a zone offset stays within
            // DateTime.MinValue..MaxValue.
            var bufferTime = tongaTimeZone.MaxOffset.Ticks - daetlineTimeZone.MinOffset.Ticks;
            _maxTicksForConversion = DateTime.MaxValue.Ticks - bufferTime;
            _minTicksForConversion = DateTime.MinValue.Ticks + bufferTime;
        }

        /// <summary>
        /// Initializes a new instance of the SystemSettingsService class.
        /// </summary>
        public SystemSettingsService(IComplianceDatabaseLayer databaseLayer, Cache cache)
            : base(databaseLayer)
        {

            m_Cache = cache;
        }


        /// <summary>
        /// Returns the BCL id of the server's local zone. ConvertTime uses it as the source or
        /// target zone for every server-side conversion.
        /// </summary>
        public virtual string GetSystemTimezoneID()
        {
            return TimeZoneInfo.Local.Id;
        }


        /// <summary>
        /// Builds the time zone choices in offset order: negative zones from -12 down toward -01,
        /// then "(UTC)", then positive zones. Negatives are matched by their label prefix, and for
        /// each hour the ":30" entries come before the ":00" ones. So the order runs -12:30,
        /// -12:00, -11:30, -11:00 and so on. A label that matches none of these prefixes is left
        /// out of the list.
        /// </summary>
        private StringWithKey<int> GetAllTimeZones(int selectedTimeZone)
        {

            var timeZones = new NameIDInfoI18NCollection();
            GalveTix.Compliance.Database.API.TimezoneTypeCollection resourceTimeZones = DatabaseLayer.TimezoneType.GetAll();
            resourceTimeZones.Sort("DefaultValue");

            // Positive zones keep the order from Sort("DefaultValue"), which is the text order of
            // their labels.
            var plusGMTzones = resourceTimeZones.Where(zone => zone.DefaultValue.StartsWith("(UTC+")).ToList();

            var lesserGMTzones = new List<TimezoneType>
            {
                //For all GMT negative zones
            };

            for (var i = 12; i >= 1; i--)
            {
                //Note that zones here are ordered by the number stored against the Key e.g. 
                //(UTC-11:00) Samoa,11 then name
                //(UTC-11:00) United States Minor Outlying Islands,22
                //(UTC-10:30) Marquesas Islands,66
                //This is why we cant just order by zone.DefaultValue and have to sort manually    
                var indexStr = string.Format("{0:00}", (object) i);
                lesserGMTzones.AddRange(resourceTimeZones.Where(zone => zone.DefaultValue.StartsWith(string.Format("(UTC-{0}:30", indexStr))).ToList()); //GMT -xx.5 time zones 
                lesserGMTzones.AddRange(resourceTimeZones.Where(zone => zone.DefaultValue.StartsWith(string.Format("(UTC-{0}:00", indexStr))).ToList()); //GMT -xx.0 time zones 
            }
            var gmtZone = resourceTimeZones.Where(zone => zone.DefaultValue.StartsWith("(UTC)")).ToList();

            var czones = new List<TimezoneType>();
            czones.AddRange(lesserGMTzones);
            czones.AddRange(gmtZone);
            czones.AddRange(plusGMTzones);


            foreach (var timeZone in czones)
            {
                timeZones.Add(new NameIDInfoI18N(timeZone.TimezoneTypeID, timeZone.ResourceName, timeZone.DefaultValue));
            }

            // StringWithKey pairs the selected id with the option list. The selected id need not
            // be in the list; LoadModel passes 0 when the stored value does not parse.
            return new StringWithKey<int>(selectedTimeZone, timeZones);
        }

        /// <summary>
        /// Only cultures flagged Installed are offered. The key is the culture code and the text is
        /// the display name.
        /// </summary>
        private StringWithKey<string> GetAllInstalledLanguages(string selectedLanguageID)
        {
            IEnumerable<KeyValuePair<string, string>> list = null;
            list = from culture in DatabaseLayer.ComplianceCultureType.GetAll() where culture.Installed select new KeyValuePair<string, string>(culture.CultureType, culture.DisplayName);
            return new StringWithKey<string>(selectedLanguageID, list);
        }

        /// <summary>
        /// Only the time zone is saved here. The default currency is saved through the
        /// SaveDefaultCurrency overloads.
        /// </summary>
        public void SaveSystemDefaults(SystemDefaultsEditModel model)
        {
            SaveDefaultTimezone(model);
        }

        public void SaveDefaultCurrency(SystemDefaultsEditModel model)
        {
            SetComplianceTenantSetting(TenantSetting.GalveTix_Tenant_Currency, model.Currencies.Key.ToString());
            // Clearing the "Currency" tag makes GetDefaultCurrencyRate, cached under that tag,
            // load again on its next call.
            HttpContext.Current.Cache.Invalidate(CacheScope.TenantSettings, "Currency");
        }

        public void SaveDefaultCurrency(int? currencyID)
        {
            // Returns without saving or invalidating when the id is null or no currency row exists
            // for it.
            if (!currencyID.HasValue || currencyID.HasValue && DatabaseLayer.Currency.GetByID(currencyID.Value) == null)
            {
                return;
            }

            SetComplianceTenantSetting(TenantSetting.GalveTix_Tenant_Currency, currencyID.Value.ToString());
            HttpContext.Current.Cache.Invalidate(CacheScope.TenantSettings, "Currency");
        }

        public void SaveDefaultTimezone(SystemDefaultsEditModel model)
        {
            // Stores the selected time zone type id as text under the tenant time zone setting.
            // LoadModel parses it back.
            SetComplianceTenantSetting(TenantSetting.GalveTix_Tenant_Timezone, model.TimeZone.Key.ToString());
        }

        /// <summary>
        /// Gets Default Currency Rate
        /// </summary>
        /// <returns>CurrencyRateInfo as Result</returns>
        /// <remarks>NS: CurrencyRateInfoGetUserDefault is a stored Procedure</remarks>
        [Cache(CacheScope.TenantSettings, 60, "Currency")]
        public CurrencyRateInfo GetDefaultCurrencyRate()
        {
            // The result is cached for 60 seconds under the TenantSettings "Currency" tag. Both
            // SaveDefaultCurrency overloads and SaveOperatorTenantSettings clear that tag.
            return DatabaseLayer.Procedures.CurrencyRateInfoGetUserDefault(null);
        }

        /// <summary>
        /// Gets Tenant's WebAPI access limit
        /// </summary>
        [Cache(CacheScope.Tenant, 60, "WebAPIAccessLimit")]
        public int GetTenantWebServiceAPILimit()
        {
            int restrictSearchesBeyondX = 0;
            // If the stored value is not an integer, TryParse leaves 0, so the method returns 0.
            int.TryParse(this.Session.GetObjectByKey<ComplianceTenantSetting>((int) TenantSetting.GalveTix_Discovery_WebAPIRequestLimitPerUser).SettingValue, out restrictSearchesBeyondX);
            return restrictSearchesBeyondX;
        }

        public Func<int> GetDefaultCurrencyRateThunk()
        {
            // Defers the lookup until the caller invokes the function. Each call reads
            // CurrencyRateID from a fresh GetDefaultCurrencyRate result.
            return () => GetDefaultCurrencyRate().CurrencyRateID;
        }

        public SystemDefaultsEditModel LoadModel()
        {
            var model = new SystemDefaultsEditModel();

            int selectedTimeZone;
            // An empty or non-numeric stored value leaves selectedTimeZone at 0.
            int.TryParse(GetComplianceTenantSetting(TenantSetting.GalveTix_Tenant_Timezone), out selectedTimeZone);
            model.TimeZone = GetAllTimeZones(selectedTimeZone);

            return model;
        }

        [Cache(CacheScope.Reference, 86400)]
        public IList<KeyValuePair<object, string>> GetCountries()
        {
            // Cached in the Reference scope for 86400 seconds, which is one day. Keys are country
            // codes, and the list is wrapped read-only.
            return (from c in DatabaseLayer.Country.GetAllOrderedByName() select new KeyValuePair<object, string>(c.CountryCode, c.Name)).ToList().AsReadOnly();
        }

        [Cache(CacheScope.TenantSettings, 300, "Culture")]
        public string GetUICulture()
        {
            string uiCultureType = null;
            // SingleOrDefault gives null when there is no row and throws when there is more than
            // one. The result is cached for 300 seconds under "Culture", which SaveCultureType and
            // SaveOperatorTenantSettings clear.
            var cultureType = DatabaseLayer.CurrentCultureType.GetAll().SingleOrDefault();
            if (cultureType != null)
            {
                uiCultureType = cultureType.CultureType;
            }

            return uiCultureType;
        }

        public void SetModelForEdit(MyPreferencesEditModel model)
        {
            // Single requires exactly one row from the procedure and throws otherwise.
            var currencyIDTuple = Session.GetObjectsFromSproc<OperatorTenantSettingCurrency>("GetOperatorTenantDefaultCurrencyID").Single();
            var activeCurrencies = DatabaseLayer.CurrencyI18N.GetAllByIsActive(true);
            // The operator's own currency wins. For example, Operator null and Tenant 3 selects 3,
            // while Operator 5 and Tenant 3 selects 5.
            var currentCurrencyID = currencyIDTuple.OperatorCurrencyID ?? currencyIDTuple.TenantCurrencyID.Value;

            var sortedList = new NameIDInfoI18NCollection();
            // Brackets are trimmed from both ends of each label, so "[EUR]" becomes "EUR". A label
            // that becomes empty, such as "[]", is skipped. The trimmed text is written back onto
            // the loaded currency objects.
            var charToRemove = new[] {'[', ']'};
            foreach (var currency in activeCurrencies)
            {
                currency.DefaultValue = currency.DefaultValue.Trim(charToRemove);
                if (!string.IsNullOrEmpty(currency.DefaultValue))
                {
                    // Marks the tenant's currency by putting the CurrencySystemDefaults resource
                    // text before its label.
                    if (currency.CurrencyID == currencyIDTuple.TenantCurrencyID && currencyIDTuple.TenantCurrencyID != null)
                    {
                        currency.DefaultValue = Resources.CurrencySystemDefaults + " " + currency.DefaultValue;
                    }
                    sortedList.Add(new NameIDInfoI18N(currency.CurrencyID, currency.CurrencyResourceID, currency.DefaultValue));
                }
            }

            model.Currencies = new StringWithKey<int>(currentCurrencyID, sortedList);


            // Takes the first row the procedure returns as the operator's effective time zone
            // type.
            var timeZoneID = Session.GetObjectsFromSproc<OperatorTenantSettingTimezoneTypeID>("GetOperatorTenantDefaultTimezoneTypeID").First().TimezoneTypeID;
            model.TimeZone = GetAllTimeZones(timeZoneID);


            // A null UI culture is replaced by an empty string before the language list is built.
            var cultureType = string.Empty;
            var culture = GetUICulture();
            if (culture != null)
            {
                cultureType = culture;
            }

            model.Languages = GetAllInstalledLanguages(cultureType);


            var noDaysToTrackTasks = DatabaseLayer.OperatorTenantSetting.GetByComplianceOperatorIDSettingNameID(CurrentOperatorID, 165);
            int noTaskDays;
            // A missing setting 165 or a non-integer value falls back to ThirtyDays. Otherwise the
            // integer is cast to the enum, and the cast accepts any int.
            if (noDaysToTrackTasks == null || !int.TryParse(noDaysToTrackTasks.SettingValue, out noTaskDays))
                model.NoDaysToTrackTasks = DaysToTrackTasks.ThirtyDays;
            else
                model.NoDaysToTrackTasks = (DaysToTrackTasks) noTaskDays;

            // ToArray runs the activity query once. IsTaskTypeSupported then filters in memory,
            // and both model properties are built from that filtered sequence. If one activity
            // type joins to two translation rows, ToDictionary throws on the duplicate key.
            var taskTypeSettings = GetActivityTypeSettings().ToArray()
                .Where(x => TaskExecutionStatusService.IsTaskTypeSupported(x.ActivityTypeID));

            model.SelectedTaskTypes = taskTypeSettings.Where(x => x.Enabled)
                .Select(x => x.ActivityTypeID);

            model.TaskTypes = taskTypeSettings.ToDictionary(x => x.ActivityTypeID, x => x.ActivityMessage);
        }

        /// <summary>
        /// An Unspecified input is taken as UTC, and ToLocalTime moves it to server time before the
        /// server-to-operator conversion. For example, 12:00 UTC on a server at +1 becomes 13:00
        /// local. With the operator at +3 the result is 15:00 with Kind Unspecified.
        /// </summary>
        public DateTime ConvertToOperatorTimeZoneFromUTC(DateTime utcTime)
        {
            if (utcTime.Kind == DateTimeKind.Unspecified)
            {
                utcTime = DateTime.SpecifyKind(utcTime, DateTimeKind.Utc);
            }

            utcTime = utcTime.ToLocalTime();
            return ConvertToOperatorTimeZone(utcTime);
        }
        /// <summary>
        /// An Unspecified value is taken as server-local, and a UTC value is first moved to
        /// server-local. This way ConvertToOperatorTimeZone always receives a server wall-clock
        /// time.
        /// </summary>
        public DateTime ConvertToOperatorTimeZoneFromLocal(DateTime localTime)
        {
            if (localTime.Kind == DateTimeKind.Unspecified)
            {
                localTime = DateTime.SpecifyKind(localTime, DateTimeKind.Local);
            }
            else if (localTime.Kind == DateTimeKind.Utc)
            {
                localTime = localTime.ToLocalTime();
            }

            return ConvertToOperatorTimeZone(localTime);
        }
        private DateTime ConvertToOperatorTimeZone(DateTime time)
        {


            // The operator zone is read through the resolver on every conversion. The server zone
            // is read from TimeZoneInfo.Local.
            var cachedOperatorTenantDefaultTimezoneID = GetCachedOperatorTenantDefaultTimezoneID();
            var result = ConvertTime(time, GetSystemTimezoneID(), cachedOperatorTenantDefaultTimezoneID);
            return result;
        }

        private DateTime ConvertToServerTimeZone(DateTime time)
        {

            var cachedOperatorTenantDefaultTimezoneID = GetCachedOperatorTenantDefaultTimezoneID();
            // Reverse of ConvertToOperatorTimeZone: the input is read as operator wall-clock time
            // and returned as server wall-clock time.
            var result = ConvertTime(time, cachedOperatorTenantDefaultTimezoneID, GetSystemTimezoneID());
            return result;
        }

        public DateTime ConvertTime(DateTime time, string sourceTimeZoneID, string targetTimeZoneID)
        {
            // If it's outside of the latest "Tonga Standard Time" or earliest "Dateline Standard Time", don't try to convert it, just return it
            if (time.Ticks < _minTicksForConversion || time.Ticks > _maxTicksForConversion)
            {
                // Values within 26 hours (with the fallback offsets) of the DateTime limits come
                // back unchanged, including DateTime.MinValue and DateTime.MaxValue themselves.
                return time;
            }
            
            var sourceTimeZone = NodaTime.DateTimeZoneProviders.Bcl.GetZoneOrNull(sourceTimeZoneID);
            var targetTimeZone = NodaTime.DateTimeZoneProviders.Bcl.GetZoneOrNull(targetTimeZoneID);

            // LocalDateTime.FromDateTime keeps only the wall-clock fields, so the Kind of the
            // input has no effect on the result here.
            var localTime = LocalDateTime.FromDateTime(time);
            // InZoneLeniently settles ambiguous fall-back times on the earlier offset. It moves
            // times that fall inside a spring-forward gap forward by the length of the gap.
            var sourceTime = localTime.InZoneLeniently(sourceTimeZone);
            var targetTime = sourceTime.WithZone(targetTimeZone);

            // The Kind is Utc only when the target zone's id equals NodaTime's UTC id. Every other
            // target returns Unspecified.
            if (targetTimeZone.Id == DateTimeZone.Utc.Id)
                return targetTime.ToDateTimeUtc();
            else
                return targetTime.ToDateTimeUnspecified();
        }

        public DateTime ConvertToServerTimeZoneFromUTC(DateTime time)
        {
            // Clearing the Kind makes ConvertTime read the wall-clock fields as UTC.
            time = DateTime.SpecifyKind(time, DateTimeKind.Unspecified);
            return ConvertTime(time, DateTimeZone.Utc.Id, GetSystemTimezoneID());
        }

        public DateTime ConvertToServerTimeZoneFromLocal(DateTime localTime)
        {
            // The Kind is dropped, and the wall-clock fields are read as operator-zone time.
            localTime = DateTime.SpecifyKind(localTime, DateTimeKind.Unspecified);
            return ConvertToServerTimeZone(localTime);
        }

        private string GetCachedOperatorTenantDefaultTimezoneID()
        {
            // Resolves ISystemSettings from the MVC DependencyResolver on every call and asks that
            // instance, not this one, for the operator's zone id.
            ISystemSettings systemSettings = DependencyResolver.Current.GetService<ISystemSettings>();
            return systemSettings.GetOperatorTenantDefaultTimezoneID();
        }

        [Cache(CacheScope.TenantSettings, 300, "Timezone")]
        public string GetOperatorTenantDefaultTimezoneID()
        {
            // Single requires exactly one row. The returned id is cached for 300 seconds under
            // "Timezone", which SaveOperatorTenantSettings clears.
            var tuple = Session.GetObjectsFromSproc<OperatorTenantSettingTimezoneID>("GetOperatorTenantDefaultTimezoneID").Single();

            return tuple.TimezoneID;
        }

        /// <summary>
        /// Upserts the current operator's rows for setting names 25 (currency key), 138 (time zone
        /// key), 37 (language, only when a language key is given) and 165 (days to track tasks).
        /// All of them are saved in one SaveAll. Task type rows are then written, and four
        /// TenantSettings tags are cleared so cached reads reload.
        /// </summary>
        public void SaveOperatorTenantSettings(MyPreferencesEditModel model)
        {
            var operatorTenantSettingCollection = new OperatorTenantSettingCollection();

            var currencySetting = DatabaseLayer.OperatorTenantSetting.GetByComplianceOperatorIDSettingNameID(CurrentOperatorID, 25);
            if (currencySetting == null)
            {
                currencySetting = new OperatorTenantSetting();
            }

            currencySetting.SettingNameID = 25;
            currencySetting.SettingValue = model.Currencies.Key.ToString();
            currencySetting.ComplianceOperatorID = CurrentOperatorID;

            var timeZoneSetting = DatabaseLayer.OperatorTenantSetting.GetByComplianceOperatorIDSettingNameID(CurrentOperatorID, 138);
            if (timeZoneSetting == null)
            {
                timeZoneSetting = new OperatorTenantSetting();
            }

            timeZoneSetting.SettingNameID = 138;
            timeZoneSetting.SettingValue = model.TimeZone.Key.ToString();
            timeZoneSetting.ComplianceOperatorID = CurrentOperatorID;

            // The existing language setting is left untouched when the model has no language key.
            if (model.Languages != null && model.Languages.Key != null)
            {
                var uiCultureSetting = DatabaseLayer.OperatorTenantSetting.GetByComplianceOperatorIDSettingNameID(CurrentOperatorID, 37);
                if (uiCultureSetting == null)
                {
                    uiCultureSetting = new OperatorTenantSetting
                    {
                        SettingNameID = 37,
                        ComplianceOperatorID = CurrentOperatorID
                    };
                }
                uiCultureSetting.SettingValue = model.Languages.Key;
                operatorTenantSettingCollection.Add(uiCultureSetting);
            }

            var drillDownItemsSetting = DatabaseLayer.OperatorTenantSetting.GetByComplianceOperatorIDSettingNameID(CurrentOperatorID, 165) ?? new OperatorTenantSetting { SettingNameID = 165, ComplianceOperatorID = CurrentOperatorID };
            drillDownItemsSetting.SettingValue = ((int)model.NoDaysToTrackTasks).ToString();

            operatorTenantSettingCollection.Add(drillDownItemsSetting);
            operatorTenantSettingCollection.Add(timeZoneSetting);
            operatorTenantSettingCollection.Add(currencySetting);

            DatabaseLayer.OperatorTenantSetting.SaveAll(operatorTenantSettingCollection);

            // Store new task settings
            var taskSettings = new OperatorTaskTypeSettingCollection();
            // A null SelectedTaskTypes means no types are selected, so every row is saved with
            // Enabled false.
            var selectedTypes = new HashSet<int>(model.SelectedTaskTypes ?? new int[0]);
            // Writes a row for every monitored, translated activity type, so a type the user left
            // unticked is stored as disabled and is not removed.
            GetActivityTypeSettings().ToList().ForEach(t => taskSettings.Add(new OperatorTaskTypeSetting
            {
                ComplianceOperatorID = CurrentOperatorID,
                ActivityTypeID = t.ActivityTypeID,
                Enabled = selectedTypes.Contains(t.ActivityTypeID)
            }));

            DatabaseLayer.OperatorTaskTypeSetting.SaveAll(taskSettings);

            //Refresh tenant cache
            m_Cache.Invalidate(CacheScope.TenantSettings, "Timezone");
            m_Cache.Invalidate(CacheScope.TenantSettings, "Currency");
            m_Cache.Invalidate(CacheScope.TenantSettings, "Culture");
            m_Cache.Invalidate(CacheScope.TenantSettings, "TasksStatusIndicator");
        }

        /// <summary>
        /// Maps a requested culture to one in the culture table. For "de-AT" the prefix is "de-",
        /// and the query returns "de-AT" and every code starting with "de-". A case-insensitive
        /// exact match is preferred, then the first row returned. If no row matches, the result is
        /// "en-US". A null input is first treated as an empty string.
        /// </summary>
        public string GetCompatibleCultureType(string givenCulture)
        {
            givenCulture = givenCulture ?? "";
            var shortIsoCodePrefix = GetCountryPrefix(givenCulture);
            var allSpecificIsoCodes = Session.Query<ComplianceCultureType>().Where(c => c.CultureType == givenCulture || c.CultureType.StartsWith(shortIsoCodePrefix)).Select(c => c.CultureType).ToArray();
            var culture = allSpecificIsoCodes.FirstOrDefault(c => StringComparer.OrdinalIgnoreCase.Equals(c, givenCulture))
                ?? allSpecificIsoCodes.FirstOrDefault();
            culture = culture ?? "en-US";

            return culture;
        }

        /// <summary>
        /// Returns the language part with its hyphen: "en-GB" gives "en-". A code without a hyphen,
        /// such as "en", is returned whole. Keeping the hyphen stops "en-" from matching codes that
        /// merely start with the letters "en".
        /// </summary>
        private string GetCountryPrefix(string culture)
        {
            int index = culture.IndexOf('-');
            if (index < 0)
            {
                index = culture.Length;
            }
            else
            {
                index++;
            }
            return culture.Substring(0, index);
        }

        public void SaveCultureType(int operatorID, string specificCultureCode)
        {
            // Upserts setting 37 for the given operator, the same name SaveOperatorTenantSettings
            // uses for the language. It then clears "Culture" so GetUICulture reloads.
            var setting = DatabaseLayer.OperatorTenantSetting.GetByComplianceOperatorIDSettingNameID(operatorID, 37);
            if (setting == null)
            {
                setting = new OperatorTenantSetting();
            }

            setting.SettingNameID = 37;
            setting.SettingValue = specificCultureCode;
            setting.ComplianceOperatorID = operatorID;

            DatabaseLayer.OperatorTenantSetting.Save(setting);
            // refresh the cached Culture info
            m_Cache.Invalidate(CacheScope.TenantSettings, "Culture");
        }

        public bool GetCultureTypeInitializedFromFnoodLogin(int operatorID)
        {
            var setting = DatabaseLayer.OperatorTenantSetting.GetByComplianceOperatorIDSettingNameID(operatorID, 176);
            bool result;
            // Only a stored value that bool.TryParse reads as true returns true. A missing row,
            // "False" or unparsable text all give false.
            if (setting != null && bool.TryParse(setting.SettingValue, out result))
            {
                if (result)
                {
                    return true;
                }
            }
            return false;
        }

        public void SaveCultureTypeInitializedFromFnoodLogin(int operatorID, bool cultureTypeInitializedFromFnoodLogin)
        {
            var setting = DatabaseLayer.OperatorTenantSetting.GetByComplianceOperatorIDSettingNameID(operatorID, 176);
            if (setting == null)
            {
                setting = new OperatorTenantSetting();
            }

            setting.SettingNameID = 176;
            // bool.ToString writes "True" or "False", which
            // GetCultureTypeInitializedFromFnoodLogin parses back.
            setting.SettingValue = cultureTypeInitializedFromFnoodLogin.ToString();
            setting.ComplianceOperatorID = operatorID;

            DatabaseLayer.OperatorTenantSetting.Save(setting);
        }

        T ISystemSettings.GetOperatorSetting<T>(string settingKey, T defaultValue)
        {
            // GetProperty by default matches names with case sensitivity, so the key must spell an
            // ISystemSettingKeys property exactly. Any other key throws NotSupportedException
            // before a lookup happens.
            if (typeof(ISystemSettingKeys).GetProperty(settingKey) != null)
            {
                return GetOperatorSetting(settingKey, defaultValue, null);
            }
            else
            {
                throw new NotSupportedException("Must be a setting key from ISystemSettingKeys.");
            }
        }

        T ISystemSettings.GetOperatorSetting<T>(Expression<Func<ISystemSettingKeys, T>> settingExpression, T defaultValue)
        {
            return GetOperatorSetting(settingExpression, defaultValue, null);
        }

        public T GetOperatorSetting<T>(Expression<Func<ISystemSettingKeys, T>> settingExpression, T defaultValue = default(T), string contextKey = null)
        {
            // Turns the lambda into the setting key text. GetFullSettingContextKey then looks that
            // key up as an ISystemSettingKeys property.
            var settingKey = settingExpression.GetExpressionText();
            return GetOperatorSetting(settingKey, defaultValue, contextKey);
        }

        /// <summary>
        /// Returns defaultValue when the context resolves to "None" (null full key) or when the key
        /// is absent. It also returns it when the stored text cannot be converted to T, in which
        /// case a warning is logged. Otherwise it returns the converted value from this request's
        /// copy of the context's settings.
        /// </summary>
        private T GetOperatorSetting<T>(string settingKey, T defaultValue, string contextKey)
        {
            var value = defaultValue;
            var fullContextKey = GetFullSettingContextKey(settingKey, contextKey);
            if (fullContextKey != null)
            {
                var settings = GetOperatorSettingsCached(fullContextKey);

                string settingValue;
                if (settings.TryGetValue(settingKey, out settingValue))
                {
                    log.Trace("Getting operator setting '{0}/{1}' with value '{2}'", fullContextKey, settingKey, settingValue);
                    try
                    {
                        value = settingValue.ConvertTo<T>();
                    }
                    catch
                    {
                        log.Warn("Invalid operator setting '{0}/{1}' = '{2}' - using default value '{3}'", fullContextKey, settingKey, settingValue, (defaultValue == null ? string.Empty : defaultValue.ToString()));
                    }
                }
                else
                {
                    log.Trace("No operator setting '{0}/{1}' - using default value '{2}'", fullContextKey, settingKey, (defaultValue == null ? string.Empty : defaultValue.ToString()));
                }
            }
            return value;
        }

        void ISystemSettings.SetOperatorSetting<T>(string settingKey, T settingValue)
        {
            if (typeof(ISystemSettingKeys).GetProperty(settingKey) != null)
            {
                SetOperatorSetting(settingKey, settingValue, null);
            }
            else
            {
                throw new NotSupportedException("Must be a setting key from ISystemSettingKeys.");
            }
        }

        void ISystemSettings.SetOperatorSetting<T>(Expression<Func<ISystemSettingKeys, T>> settingExpression, T settingValue)
        {
            SetOperatorSetting(settingExpression, settingValue, null);
        }

        public void SetOperatorSetting<T>(Expression<Func<ISystemSettingKeys, T>> settingExpression, T settingValue, string contextKey)
        {
            var settingKey = settingExpression.GetExpressionText();
            SetOperatorSetting(settingKey, settingValue, contextKey);
        }

        /// <summary>
        /// Stores the value as a string in this request's copy of the context's settings. The
        /// context is marked changed only when the key is new or the text differs, using an ordinal
        /// comparison. A null value is kept in memory, but SaveOperatorSettings drops null entries,
        /// so after the flush the key is gone.
        /// </summary>
        private void SetOperatorSetting<T>(string settingKey, T settingValue, string contextKey)
        {
            var fullContextKey = GetFullSettingContextKey(settingKey, contextKey);
            if (fullContextKey != null)
            {
                string oldValue = null;
                var settings = GetOperatorSettingsCached(fullContextKey);
                var found = settings.TryGetValue(settingKey, out oldValue);
                var newValue = settingValue.ConvertTo<string>();
                if (!found || !String.Equals(newValue, oldValue))
                {
                    // GetOperatorSettings builds a new dictionary on every load, so this edit
                    // changes only the request's copy and not the list held in the cache.
                    settings[settingKey] = newValue;
                    ChangedOperatorSettings.Add(fullContextKey);
                }
                log.Trace("Setting operator setting '{0}/{1}' with value '{2}'", fullContextKey, settingKey, newValue ?? string.Empty);
            }
        }

        /// <summary>
        /// Drops the request's copy and its changed mark, then writes null XML for the context at
        /// once instead of waiting for the flush. A later read in the same request loads again from
        /// the cache or the database.
        /// </summary>
        public void ResetOperatorSettings(string contextKey)
        {
            var fullContextKey = GetFullSettingContextKey(settingKey: null, contextKey: contextKey);
            if (fullContextKey != null)
            {
                OperatorSettings.Remove(fullContextKey);
                ChangedOperatorSettings.Remove(fullContextKey);
                SaveOperatorSettings(fullContextKey, null);
            }
        }

        public void CloneOperatorSettings(string sourceContextKey, string destinationContextKey)
        {
            Ensure.ArgumentNotEmpty("sourceContextKey", sourceContextKey);
            Ensure.ArgumentNotEmpty("destinationContextKey", destinationContextKey);
            // Returns without action when the keys are equal. Otherwise it copies every source key
            // into the destination through SetOperatorSetting, which marks the destination
            // changed. Destination keys that are not in the source are kept.
            if (sourceContextKey != destinationContextKey)
            {
                var fullSourceContextKey = GetFullSettingContextKey(settingKey: null, contextKey: sourceContextKey);
                if (fullSourceContextKey != null)
                {
                    var settings = GetOperatorSettingsCached(fullSourceContextKey);
                    foreach (var setting in settings)
                    {
                        SetOperatorSetting(setting.Key, setting.Value, destinationContextKey);
                    }
                }
            }
        }

        void IDisposable.Dispose()
        {
            // Writes every changed context to the database and clears the request's settings
            // state.
            FlushOperatorSettings();
        }

        #region Operator settings helpers

        /// <summary>
        /// Caches the settings per request: the first access for a context key loads and stores
        /// them. Later calls in the same request return that same dictionary, so edits stay visible
        /// until the flush.
        /// </summary>
        private IDictionary<string, string> GetOperatorSettingsCached(string key)
        {
            IDictionary<string, string> operatorSettings = null;
            if (!OperatorSettings.TryGetValue(key, out operatorSettings))
            {
                operatorSettings = GetOperatorSettings(key);
                OperatorSettings.Add(key, operatorSettings);
            }
            return operatorSettings;
        }

        private IDictionary<string, string> GetOperatorSettings(string key)
        {
            IDictionary<string, string> result = null;
            var cacheKey = c_EcmSettingsCacheKeyPrefix + key;
            // The factory runs on a cache miss. It calls the settings procedure with the full
            // context key and deserializes the XML. On a parse failure it logs a warning and
            // returns null, so a stored value that is not valid XML acts like no settings.
            var settings = m_Cache.Get(cacheKey,
                () =>
                {
                    var operatorSettingsGet = Session.GetObjectsFromSproc<OperatorSettingGet>("EcmSettingsGet", key).FirstOrDefault();
                    if (operatorSettingsGet != null)
                    {
                        try
                        {
                            var serializer = new XmlSerializer(typeof(List<Setting>));
                            var reader = new System.IO.StringReader(operatorSettingsGet.SettingValueString);
                            return serializer.Deserialize(reader) as List<Setting>;
                        }
                        catch (Exception ex)
                        {
                            log.Warn(ex, "Could not deserialize EcmSettings with key {0}", key);
                        }
                    }
                    return null;
                },
                CacheScope.TenantSettings, null, 300, true, false);
            if (settings != null)
            {
                // ToDictionary throws if the stored list holds two settings with the same Key.
                result = settings.ToDictionary(set => set.Key, set => set.Value);
            }
            if (result == null)
            {
                // A context with no stored or readable settings yields an empty dictionary, so
                // callers never get null.
                result = new DictionarySerializable<string, string>();
            }
            return result;
        }

        private void SaveOperatorSettings(string key, IDictionary<string, string> settings)
        {
            string xml = null;
            // A null or empty dictionary writes null XML. If every value is null, the list after
            // filtering is empty but still serialized.
            if (settings != null && settings.Count > 0)
            {
                var list = settings.Select(pair => new Setting
                    {
                        Key = pair.Key, Value = pair.Value
                    })
                    .Where(set => set.Value != null)
                    .OrderBy(set => set.Key)
                    .ToList();
                var xmlns = new XmlSerializerNamespaces();
                // The empty prefix and namespace stop XmlSerializer from adding its default xsi
                // and xsd namespace declarations to the root element.
                xmlns.Add(string.Empty, string.Empty);
                var serializer = new XmlSerializer(list.GetType());
                var writer = new System.IO.StringWriter();
                serializer.Serialize(writer, list, xmlns);
                xml = writer.ToString();
            }
            Session.ExecuteProcedure("EcmSettingsSet", key, String.Empty, xml);
            var cacheKey = c_EcmSettingsCacheKeyPrefix + key;
            // Invalidates using the same prefix + key string that GetOperatorSettings uses as its
            // cache key.
            m_Cache.Invalidate(CacheScope.TenantSettings, cacheKey);
        }

        private string GetFullSettingContextKey(string settingKey, string contextKey = null)
        {
            SettingsContextAttribute attr;
            if (contextKey == null && !string.IsNullOrEmpty(settingKey))
            {
                // GetProperty needs settingKey to name an ISystemSettingKeys property. The string
                // overloads on the interface check this before calling.
                attr = typeof(ISystemSettingKeys).GetProperty(settingKey).GetCustomAttribute<SettingsContextAttribute>(false);
                if (attr != null)
                {
                    contextKey = attr.SettingsContext;
                }
            }
            var context = HttpContext.Current != null ? HttpContext.Current.Wrapper() : null;
            if (contextKey == null && context != null)
            {
                var controllerData = context.GetRequestItem<IControllerData>(item => item.ControllerData);
                if (controllerData != null)
                {
                    contextKey = controllerData.SettingsContext;
                }
            }
            if (contextKey == null && context != null)
            {
                var webView = context.GetWebView();
                if (webView != null)
                {
                    contextKey = webView.Ui.SettingsContext;
                }
            }
            if (contextKey == "None")
            {
                return null;
            }
            return c_OperatorSettingsContextPrefix + contextKey.TrimStart('/').TrimEnd();
        }

        private Dictionary<string, IDictionary<string, string>> OperatorSettings
        {
            get
            {
                // Uses HttpContext.Current, so every operator-setting access needs an active HTTP
                // request. The dictionary is created on first use and lives until the request ends
                // or the flush clears it.
                var operatorSettings = HttpContext.Current.Items[c_OperatorSettings] as Dictionary<string, IDictionary<string, string>>;
                if (operatorSettings == null)
                {
                    HttpContext.Current.Items[c_OperatorSettings] = operatorSettings = new Dictionary<string, IDictionary<string, string>>();
                }
                return operatorSettings;
            }
        }

        private HashSet<string> ChangedOperatorSettings
        {
            get
            {
                // Same lazy per-request pattern as OperatorSettings. It holds full context keys
                // only.
                var changedOperatorSettings = HttpContext.Current.Items[c_ChangedOperatorSettings] as HashSet<string>;
                if (changedOperatorSettings == null)
                {
                    HttpContext.Current.Items[c_ChangedOperatorSettings] = changedOperatorSettings = new HashSet<string>();
                }
                return changedOperatorSettings;
            }
        }

        private void FlushOperatorSettings()
        {
            // Writes contexts in key order. Each one found in ChangedOperatorSettings must also be
            // in OperatorSettings, since SetOperatorSetting loads the context before marking it.
            foreach (var key in ChangedOperatorSettings.OrderBy(key => key))
            {
                SaveOperatorSettings(key, OperatorSettings[key]);
            }
            // Clearing both collections after writing means a second flush in the same request
            // writes nothing, and later reads load again.
            OperatorSettings.Clear();
            ChangedOperatorSettings.Clear();
        }

        #endregion

        #region SetTask Settings

        private IQueryable<ActivityTypeSettingsModel> GetActivityTypeSettings()
        {
            var activities = Session.Query<GalveTix.Compliance.Database.API.ActivityType>();
            var operatorTaskTypeSetting = Session.Query<GalveTix.Compliance.Database.API.OperatorTaskTypeSetting>();
            var translation = Session.Query<GalveTix.Compliance.Database.API.ComplianceTranslation>();

            int operatorID = CurrentOperatorID;
            // Materialized first: the ids of activity types the current operator has enabled.
            int[] includedActivities = (from a in activities
                                        join s in operatorTaskTypeSetting on a.ActivityTypeID equals s.ActivityTypeID
                                        where s.ComplianceOperatorID == operatorID && s.Enabled == true
                                        select a.ActivityTypeID
                                        ).ToArray();

            // Returns a deferred query. Each monitored activity type that has a matching
            // translation row is included, and Enabled is true when it is in the operator's
            // enabled ids. Activity types with no translation row are left out by the inner join.
            return (from a in activities
                    join t in translation on a.ActivityMessageResource equals t.ResourceString
                    where a.IsMonitored == true
                    select new ActivityTypeSettingsModel
                    {
                        ActivityTypeID = a.ActivityTypeID,
                        ActivityMessage = t.ResourceValue,
                        Enabled = includedActivities.Contains(a.ActivityTypeID)
                    });
        }

        #endregion

        #region Hardware Threshold Values
        public IEnumerable<ThresholdListModel> GetThresholdValues()
        {
            // Returns the query without materializing it, so it runs when the caller enumerates
            // it.
            return Session.Query<ThresholdListModel>();
        }

        /// <summary>
        /// Loads all predefined searches, then copies AmberThreshold from each input item whose id
        /// matches one of them. Input ids with no match are ignored. The whole collection is then
        /// saved.
        /// </summary>
        public void SaveThresholdValues(IEnumerable<ThresholdListModel> listModel)
        {
            CompliancePredefinedSearchCollection dbCollection = new CompliancePredefinedSearchCollection();

            dbCollection = DatabaseLayer.CompliancePredefinedSearch.GetAll();

            // update any values that have changed
            foreach (var item in listModel)
            {
                var changedItem = dbCollection.Where(model => model.CompliancePredefinedSearchID == item.CompliancePredefinedSearchID).FirstOrDefault();
                if (changedItem != null)
                    changedItem.AmberThreshold = Convert.ToInt32(item.AmberThreshold);
            }

            DatabaseLayer.CompliancePredefinedSearch.SaveAll(dbCollection);
        }

        #endregion

        #region CookieConsent
        public IEnumerable<OperatorCookieConsentModel> GetNecessaryCookies()
        {
            // CookieType is compared to the Necessary enum value cast to int. The query stays
            // deferred.
            return Session.Query<OperatorCookieConsentModel>().Where(item => item.CookieType == (int)CookieTypeEnums.Necessary);

        }

        public IEnumerable<OperatorCookieConsentModel> GetOptionalCookies()
        {
            return Session.Query<OperatorCookieConsentModel>().Where(item => item.CookieType == (int)CookieTypeEnums.Optional);
        }

        /// <summary>
        /// Joins optional cookies to consent rows by CookieID and maps each cookie name to its
        /// IsAllowed flag. ToDictionary throws if the join yields the same name twice.
        /// </summary>
        public Dictionary<string, bool> GetCookieConsentForGTM()
        {
            var operatorCookieConsents = Session.Query<OperatorCookieConsentModel>();
            var opotionalCookies = Session.Query<Cookie>().Where(c => c.CookieTypeID == (int)GalveTix.Compliance.Security.Common.CookieTypeEnums.Optional);
            var consents = (from c in opotionalCookies
                            join cc in operatorCookieConsents on c.CookieID equals cc.CookieID
                            select new { c.Name, cc.IsAllowed });

            return consents.ToDictionary(c => c.Name, cc => cc.IsAllowed);
        }
        /// <summary>
        /// For each optional cookie, IsAllowed becomes true if its id is in updatedCookies or
        /// isAllowAll is set. With updatedCookies [4] and isAllowAll false, cookie 4 is allowed and
        /// cookie 7 is not. With isAllowAll true, all are allowed. Existing rows get DateUpdated,
        /// new rows get DateCreated, and all are saved together.
        /// </summary>
        public void SaveOperatorCookieConsent(List<int> updatedCookies = null, bool isAllowAll = false)
        {
            ComplianceOperatorCookieConsentCollection complianceOperatorCookieConsents = DatabaseLayer.ComplianceOperatorCookieConsent.GetAllByComplianceOperatorID(CurrentOperatorID) ?? new ComplianceOperatorCookieConsentCollection();

            GetOptionalCookies().ToList().ForEach(c =>
            {

                if (complianceOperatorCookieConsents.Any(cc => cc.CookieID.Equals(c.CookieID) && cc.ComplianceOperatorID.Equals(CurrentOperatorID)))
                {
                    ComplianceOperatorCookieConsent complianceOperatorCookieConsent = complianceOperatorCookieConsents.FirstOrDefault(cc => cc.CookieID.Equals(c.CookieID) && cc.ComplianceOperatorID.Equals(CurrentOperatorID));
                    complianceOperatorCookieConsent.IsAllowed = updatedCookies != null && updatedCookies.Any(u => u == c.CookieID) || isAllowAll;
                    complianceOperatorCookieConsent.DateUpdated = DateTime.UtcNow;
                }
                else
                {
                    var newOperatorCookieConsents = new ComplianceOperatorCookieConsent()
                    {
                        ComplianceOperatorID = CurrentOperatorID,
                        CookieID = c.CookieID,
                        IsAllowed = updatedCookies != null && updatedCookies.Any(u => u == c.CookieID) || isAllowAll,
                        DateCreated = DateTime.UtcNow
                    };
                    complianceOperatorCookieConsents.Add(newOperatorCookieConsents);
                }

            });

            DatabaseLayer.ComplianceOperatorCookieConsent.SaveAll(complianceOperatorCookieConsents);

        }

        public bool IsOperatorCookieConsentSaved()
        {
            // True once any consent row exists for the current operator.
            return DatabaseLayer.ComplianceOperatorCookieConsent.GetAllByComplianceOperatorID(CurrentOperatorID).Count > 0;
        }

        public bool IsNewOptionalCookieAdded()
        {
            // Compares the number of optional cookies with the operator's consent rows of all
            // types. With 5 optional cookies and 3 rows the result is true. With 0 rows it is
            // false.
            int optionalCookieCount = DatabaseLayer.Cookie.GetAllByTypeID((int)CookieTypeEnums.Optional).Count;
            int optionalCookiesSavedByOperatorCount = DatabaseLayer.ComplianceOperatorCookieConsent.GetAllByComplianceOperatorID(CurrentOperatorID).Count;

            //This considers when optional cookies saved by operator exists and it the cookie count is greater than time when saved.
            return optionalCookiesSavedByOperatorCount > 0 && optionalCookieCount > optionalCookiesSavedByOperatorCount;
        }

        public void SaveNewOptionalCookiesAdded()
        {
            ComplianceOperatorCookieConsentCollection newPredefinedOptionalCookieCollection = new ComplianceOperatorCookieConsentCollection();

            var predifinedOptionalCookies = DatabaseLayer.Cookie.GetAllByTypeID((int)CookieTypeEnums.Optional);
            var optionalCookiesSaved = DatabaseLayer.ComplianceOperatorCookieConsent.GetAllByComplianceOperatorID(CurrentOperatorID);

            //This considers when optional cookies saved by operator exists and it the cookie count is greater than time when saved.
            if (optionalCookiesSaved.Count > 0 && predifinedOptionalCookies.Count > optionalCookiesSaved.Count)
            {
                // Selects optional cookies that have no consent row for this operator. Each one is
                // added as a row with IsAllowed false.
                var optionalCookiesToBeAdded = predifinedOptionalCookies.Where(oc => optionalCookiesSaved.All(c => c.CookieID != oc.CookieID));

                foreach (var optionalCookie in optionalCookiesToBeAdded)
                {
                    ComplianceOperatorCookieConsent complianceOperatorCookieConsent = new ComplianceOperatorCookieConsent()
                    {
                        ComplianceOperatorID = CurrentOperatorID,
                        CookieID = optionalCookie.CookieID,
                        IsAllowed = false
                    };
                    newPredefinedOptionalCookieCollection.Add(complianceOperatorCookieConsent);
                }
            }
            // Runs even when the condition fails, in which case an empty collection is saved.
            DatabaseLayer.ComplianceOperatorCookieConsent.SaveAll(newPredefinedOptionalCookieCollection);
        }
        #endregion
    }
}
