using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Database.API;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Logic.Example;
using Welrotec.Web.Logic.Services;
using Welrotec.Web.Logic.Services.SystemSettings;
using Xunit;

namespace Welrotec.Web.Logic.Tests
{
    public class SystemSettingsTests
    {
        [Fact]
        public void SystemDefaultsCultureAndCountriesAreReadAndSaved()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var settings = WebHost.Resolve<ILogic>().SystemSettings;
                SystemDefaultsEditModel defaults = settings.LoadModel();
                Assert.Equal(1, defaults.TimeZone.Key);
                defaults.TimeZone.Key = 3;
                settings.SaveSystemDefaults(defaults);
                Assert.Equal(3, settings.LoadModel().TimeZone.Key);
                defaults.TimeZone.Key = 1;
                settings.SaveSystemDefaults(defaults);

                Assert.Equal("de-DE", settings.GetCompatibleCultureType("de"));
                Assert.Equal("fr-FR", settings.GetCompatibleCultureType("fr-CA"));
                Assert.Equal("en-US", settings.GetCompatibleCultureType("xx-YY"));
                settings.SaveCultureTypeInitializedFromFnoodLogin(1, true);
                Assert.True(settings.GetCultureTypeInitializedFromFnoodLogin(1));

                Assert.Equal(new object[] { "AU", "DE", "JP", "GB", "US" },
                    WebHost.Resolve<CountryNamesLookupStrategy>().Lookup().Select(c => c.Key));
            }
        }

        [Fact]
        public void AnOperatorsPreferencesAndDefaultCurrencyAreSavedAndReadBack()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var logic = WebHost.Resolve<ILogic>();
                var euro = new CurrencyEditModel { CurrencyName = "Preferences Euro", CurrencyCode = "EUR", IsActive = true, Rate = 1.25 };
                logic.Currencies.SaveCurrency(euro);
                int euroID = logic.Currencies.GetCurrencies(true).Single(c => c.CurrencyName == "Preferences Euro").CurrencyID;

                var preferences = new MyPreferencesEditModel();
                logic.SystemSettings.SetModelForEdit(preferences);
                Assert.Equal(1, preferences.Currencies.Key);
                Assert.Contains(preferences.Currencies.ValueRange, c => c.Key == euroID);
                Assert.Equal(new[] { "de-DE", "en-US", "fr-FR" }, preferences.Languages.ValueRange.Select(l => l.Key).OrderBy(k => k));

                preferences.Currencies.Key = euroID;
                preferences.TimeZone.Key = 4;
                logic.SystemSettings.SaveOperatorTenantSettings(preferences);

                var reloaded = new MyPreferencesEditModel();
                logic.SystemSettings.SetModelForEdit(reloaded);
                Assert.Equal(euroID, reloaded.Currencies.Key);
                Assert.Equal("America/New_York", logic.SystemSettings.GetOperatorTenantDefaultTimezoneID());
                var session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
                int defaultRateID = logic.SystemSettings.GetDefaultCurrencyRateThunk()();
                Assert.Equal(1.25, session.Query<CurrencyRate>().Single(r => r.CurrencyRateID == defaultRateID && r.CurrencyID == euroID).Rate);

                reloaded.Currencies.Key = 1;
                reloaded.TimeZone.Key = 1;
                logic.SystemSettings.SaveOperatorTenantSettings(reloaded);
                Assert.Equal(1, session.Query<CurrencyRate>().Single(r => r.CurrencyRateID == logic.SystemSettings.GetDefaultCurrencyRateThunk()()).CurrencyID);
            }
        }

        [Fact]
        public void HardwareThresholdsAreListed()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
                session.Save(new CompliancePredefinedSearch { CompliancePredefinedSearchID = 2901, SearchName = "Low disk space", AmberThreshold = 10 });
                session.Save(new CompliancePredefinedSearch { CompliancePredefinedSearchID = 2902, SearchName = "Low memory", AmberThreshold = 20 });

                var thresholds = WebHost.Resolve<ILogic>().SystemSettings.GetThresholdValues().Where(t => t.CompliancePredefinedSearchID == 2901 || t.CompliancePredefinedSearchID == 2902).ToList();

                Assert.Equal(new[] { "Low disk space", "Low memory" }, thresholds.Select(t => t.SearchName));
                Assert.Equal(new[] { 10, 20 }, thresholds.Select(t => t.AmberThreshold));
            }
        }

        [Fact]
        public void AnOperatorsCookieConsentIsSavedAndNewOptionalCookiesAreFound()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
                session.Save(new Cookie { CookieID = 2901, Name = "session", CookieTypeID = 1 });
                session.Save(new Cookie { CookieID = 2902, Name = "analytics", CookieTypeID = 2 });
                session.Save(new Cookie { CookieID = 2903, Name = "marketing", CookieTypeID = 2 });
                var settings = WebHost.Resolve<ILogic>().SystemSettings;

                Assert.Equal(new[] { "session" }, settings.GetNecessaryCookies().Select(c => c.Name));
                Assert.False(settings.IsOperatorCookieConsentSaved());
                settings.SaveOperatorCookieConsent(new List<int> { 2902 });

                Assert.True(settings.IsOperatorCookieConsentSaved());
                Assert.Equal(new Dictionary<string, bool> { { "analytics", true }, { "marketing", false } }, settings.GetCookieConsentForGTM());

                session.Save(new Cookie { CookieID = 2904, Name = "support chat", CookieTypeID = 2 });
                Assert.True(settings.IsNewOptionalCookieAdded());
                settings.SaveNewOptionalCookiesAdded();
                Assert.False(settings.IsNewOptionalCookieAdded());
                Assert.False(settings.GetOptionalCookies().Single(c => c.Name == "support chat").IsAllowed);
            }
        }

        [Fact]
        public void AnOperatorsUISettingsAreKeptPerContextClonedAndReset()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var settings = WebHost.Resolve<ILogic>().SystemSettings;
                settings.SetOperatorSetting(k => k.GridLayout, "Name,Version", "SettingsTests/Grid");
                settings.SetOperatorSetting(k => k.ShowNotificationsOnly, true, "SettingsTests/Grid");
            }
            using (WebHost.BeginRequest("admin"))
            {
                var settings = WebHost.Resolve<ILogic>().SystemSettings;
                Assert.Equal("Name,Version", settings.GetOperatorSetting(k => k.GridLayout, null, "SettingsTests/Grid"));
                Assert.True(settings.GetOperatorSetting(k => k.ShowNotificationsOnly, false, "SettingsTests/Grid"));
                ((SystemSettingsService)settings).CloneOperatorSettings("SettingsTests/Grid", "SettingsTests/Copy");
            }
            using (WebHost.BeginRequest("admin"))
            {
                var settings = WebHost.Resolve<ILogic>().SystemSettings;
                Assert.Equal("Name,Version", settings.GetOperatorSetting(k => k.GridLayout, null, "SettingsTests/Copy"));
                ((SystemSettingsService)settings).ResetOperatorSettings("SettingsTests/Grid");
                Assert.Equal("none", settings.GetOperatorSetting(k => k.GridLayout, "none", "SettingsTests/Grid"));
            }
        }

        [Fact]
        public void AThresholdSavedIsReadBack()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
                session.Save(new CompliancePredefinedSearch { CompliancePredefinedSearchID = 2911, SearchName = "Old hardware", AmberThreshold = 5 });
                session.Save(new CompliancePredefinedSearch { CompliancePredefinedSearchID = 2912, SearchName = "Small screens", AmberThreshold = 7 });
                var settings = WebHost.Resolve<ILogic>().SystemSettings;

                ThresholdListModel threshold = settings.GetThresholdValues().Single(t => t.CompliancePredefinedSearchID == 2911);
                threshold.AmberThreshold = 8;
                settings.SaveThresholdValues(new[] { threshold });

                Assert.Equal(8, settings.GetThresholdValues().Single(t => t.CompliancePredefinedSearchID == 2911).AmberThreshold);
                Assert.Equal(7, settings.GetThresholdValues().Single(t => t.CompliancePredefinedSearchID == 2912).AmberThreshold);
            }
        }
    }
}
