/*
 * Declares settings access and extends ISystemSettings. It covers typed per-operator settings
 * chosen by a lambda over ISystemSettingKeys, system defaults and the default currency, culture,
 * thresholds, cookie consent and time zone conversion. GetOperatorSetting and SetOperatorSetting
 * share the same expression form and the same optional contextKey.
 */
using Welrotec.Web.Core.Configuration;
using Welrotec.Web.Data.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Web;

namespace Welrotec.Web.Logic.Services.SystemSettings
{
    public interface ISystemSettingsService : ILogicService, ISystemSettings
    {
        /// <summary>
        /// The setting is named by a lambda that selects a member of ISystemSettingKeys rather than
        /// by a string. When omitted, defaultValue is default(T), for example 0 for int and null
        /// for a reference type.
        /// </summary>
        T GetOperatorSetting<T>(Expression<Func<ISystemSettingKeys, T>> settingExpression, T defaultValue = default(T), string contextKey = null);

        void SetOperatorSetting<T>(Expression<Func<ISystemSettingKeys, T>> settingExpression, T settingValue, string contextKey = null);

        void SaveDefaultCurrency(SystemDefaultsEditModel model);

        /// <summary>
        /// Overload that takes a nullable currency ID directly, beside the one above that takes the
        /// whole defaults model.
        /// </summary>
        void SaveDefaultCurrency(int? currencyID);

        void SaveSystemDefaults(SystemDefaultsEditModel model);

        void SetModelForEdit(MyPreferencesEditModel model);

        void SaveOperatorTenantSettings(MyPreferencesEditModel model);

        SystemDefaultsEditModel LoadModel();

        IList<KeyValuePair<object, string>> GetCountries();

        IEnumerable<ThresholdListModel> GetThresholdValues();

        void SaveThresholdValues(IEnumerable<ThresholdListModel> listModel);

        string GetUICulture();

        int GetTenantWebServiceAPILimit();

        string GetCompatibleCultureType(string givenCulture);
        void SaveCultureType(int operatorID, string specificCultureCode);

        bool GetCultureTypeInitializedFromFnoodLogin(int operatorID);
        void SaveCultureTypeInitializedFromFnoodLogin(int operatorID, bool cultureTypeInitializedFromFnoodLogin);

        IEnumerable<OperatorCookieConsentModel> GetOptionalCookies();

        IEnumerable<OperatorCookieConsentModel> GetNecessaryCookies();

        Dictionary<string, bool> GetCookieConsentForGTM();

        /// <summary>
        /// Both parameters are optional, so a bare call passes a null cookie list and isAllowAll
        /// false.
        /// </summary>
        void SaveOperatorCookieConsent(List<int> updatedCookies = null, bool isAllowAll = false);

        bool IsOperatorCookieConsentSaved();

        bool IsNewOptionalCookieAdded();

        void SaveNewOptionalCookiesAdded();

        /// <summary>
        /// Returns a Func&lt;int&gt; rather than an int, so the caller chooses when to invoke it
        /// and read the value.
        /// </summary>
        Func<int> GetDefaultCurrencyRateThunk();

        DateTime ConvertToOperatorTimeZoneFromUTC(DateTime utcTime);

        DateTime ConvertToServerTimeZoneFromLocal(DateTime localTime);
    }
}
