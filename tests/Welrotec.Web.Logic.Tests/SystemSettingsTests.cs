/*
 * Tests of system settings, system options, alerts, the licence agreement and product activation,
 * all as admin. The UI settings test spans three requests, so its values must be stored and not
 * only held within a request. Several tests change shared defaults and set them back at the end,
 * so later tests start from the same values. Rows are saved directly through the request's session
 * with fixed ids above 2900, which lets each test filter listings down to its own rows.
 */
using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Database.API;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Logic.Example;
using Welrotec.Web.Logic.Persistence;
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
                // The time zone key is expected to start at 1. It is set to 3, read back through a
                // fresh LoadModel, and then set back to 1.
                SystemDefaultsEditModel defaults = settings.LoadModel();
                Assert.Equal(1, defaults.TimeZone.Key);
                defaults.TimeZone.Key = 3;
                settings.SaveSystemDefaults(defaults);
                Assert.Equal(3, settings.LoadModel().TimeZone.Key);
                defaults.TimeZone.Key = 1;
                settings.SaveSystemDefaults(defaults);

                // A bare language maps to its full culture (de to de-DE). An unlisted regional
                // variant maps to its language's supported culture (fr-CA to fr-FR), and an
                // unknown one falls back to en-US.
                Assert.Equal("de-DE", settings.GetCompatibleCultureType("de"));
                Assert.Equal("fr-FR", settings.GetCompatibleCultureType("fr-CA"));
                Assert.Equal("en-US", settings.GetCompatibleCultureType("xx-YY"));
                // The flag is saved and read back under the same first argument, 1.
                settings.SaveCultureTypeInitializedFromFnoodLogin(1, true);
                Assert.True(settings.GetCultureTypeInitializedFromFnoodLogin(1));
                // The current UI culture is kept so it can be restored after switching to fr-FR.
                string language = settings.GetUICulture();
                settings.SaveCultureType(1, "fr-FR");
                var preferences = new MyPreferencesEditModel();
                settings.SetModelForEdit(preferences);
                // Both the UI culture and the preferences' selected language are expected to
                // follow the culture just saved.
                Assert.Equal(new[] { "fr-FR", "fr-FR" }, new[] { settings.GetUICulture(), preferences.Languages.Key });
                settings.SaveCultureType(1, language);

                // Keys are expected in this exact order, which is not alphabetical by key, since
                // GB comes after JP.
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
                // The rate 1.25 is what the default currency rate row should carry once this
                // currency becomes the default.
                var euro = new CurrencyEditModel { CurrencyName = "Preferences Euro", CurrencyCode = "EUR", IsActive = true, Rate = 1.25 };
                logic.Currencies.SaveCurrency(euro);
                // GetCurrencies(true) must include the new active currency, because Single throws
                // if the name is not found exactly once.
                int euroID = logic.Currencies.GetCurrencies(true).Single(c => c.CurrencyName == "Preferences Euro").CurrencyID;

                var preferences = new MyPreferencesEditModel();
                logic.SystemSettings.SetModelForEdit(preferences);
                // Before any change, the operator's currency key is expected to be 1.
                Assert.Equal(1, preferences.Currencies.Key);
                Assert.Contains(preferences.Currencies.ValueRange, c => c.Key == euroID);
                // Keys are sorted before comparing, so only the set of three cultures is checked.
                Assert.Equal(new[] { "de-DE", "en-US", "fr-FR" }, preferences.Languages.ValueRange.Select(l => l.Key).OrderBy(k => k));

                preferences.Currencies.Key = euroID;
                preferences.TimeZone.Key = 4;
                // Currency and time zone are saved together as the operator's tenant settings.
                logic.SystemSettings.SaveOperatorTenantSettings(preferences);

                var reloaded = new MyPreferencesEditModel();
                logic.SystemSettings.SetModelForEdit(reloaded);
                Assert.Equal(euroID, reloaded.Currencies.Key);
                // Time zone key 4 is expected to map to the id America/New_York.
                Assert.Equal("America/New_York", logic.SystemSettings.GetOperatorTenantDefaultTimezoneID());
                var session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
                // The thunk is a function that returns the default currency rate's id when called.
                // That row must belong to the euro and carry 1.25.
                int defaultRateID = logic.SystemSettings.GetDefaultCurrencyRateThunk()();
                Assert.Equal(1.25, session.Query<CurrencyRate>().Single(r => r.CurrencyRateID == defaultRateID && r.CurrencyID == euroID).Rate);

                // Both keys go back to 1 so other tests see the starting defaults. The check after
                // the save confirms the default rate points at currency 1 again.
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
                // The fixed ids 2901 and 2902 let the listing below be cut down to this test's
                // rows.
                session.Save(new CompliancePredefinedSearch { CompliancePredefinedSearchID = 2901, SearchName = "Low disk space", AmberThreshold = 10 });
                session.Save(new CompliancePredefinedSearch { CompliancePredefinedSearchID = 2902, SearchName = "Low memory", AmberThreshold = 20 });

                var thresholds = WebHost.Resolve<ILogic>().SystemSettings.GetThresholdValues().Where(t => t.CompliancePredefinedSearchID == 2901 || t.CompliancePredefinedSearchID == 2902).ToList();

                Assert.Equal(new[] { "Low disk space", "Low memory" }, thresholds.Select(t => t.SearchName));
                // Names and thresholds are expected in id order, 2901 then 2902, with each
                // threshold staying paired with its own search.
                Assert.Equal(new[] { 10, 20 }, thresholds.Select(t => t.AmberThreshold));
            }
        }

        [Fact]
        public void AnOperatorsCookieConsentIsSavedAndNewOptionalCookiesAreFound()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
                // As the assertions show, cookie type 1 is treated as necessary and type 2 as
                // optional.
                session.Save(new Cookie { CookieID = 2901, Name = "session", CookieTypeID = 1 });
                session.Save(new Cookie { CookieID = 2902, Name = "analytics", CookieTypeID = 2 });
                session.Save(new Cookie { CookieID = 2903, Name = "marketing", CookieTypeID = 2 });
                var settings = WebHost.Resolve<ILogic>().SystemSettings;

                Assert.Equal(new[] { "session" }, settings.GetNecessaryCookies().Select(c => c.Name));
                // No consent is stored for this operator before the save.
                Assert.False(settings.IsOperatorCookieConsentSaved());
                // Only the analytics cookie's id is consented. The other optional cookie is then
                // reported as false.
                settings.SaveOperatorCookieConsent(new List<int> { 2902 });

                Assert.True(settings.IsOperatorCookieConsentSaved());
                // The map for GTM is keyed by cookie name and covers optional cookies only, so the
                // necessary session cookie is absent.
                Assert.Equal(new Dictionary<string, bool> { { "analytics", true }, { "marketing", false } }, settings.GetCookieConsentForGTM());

                // An optional cookie added after consent makes IsNewOptionalCookieAdded true until
                // SaveNewOptionalCookiesAdded records it. The new cookie starts as not allowed.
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
                // Settings are keyed by the context string, so Grid and Copy hold separate values
                // for the same operator.
                settings.SetOperatorSetting(k => k.GridLayout, "Name,Version", "SettingsTests/Grid");
                settings.SetOperatorSetting(k => k.ShowNotificationsOnly, true, "SettingsTests/Grid");
            }
            // A new request reads the values back, showing they were stored and not only held by
            // the first request.
            using (WebHost.BeginRequest("admin"))
            {
                var settings = WebHost.Resolve<ILogic>().SystemSettings;
                // The second argument is the default, returned when nothing is stored for the key
                // and context.
                Assert.Equal("Name,Version", settings.GetOperatorSetting(k => k.GridLayout, null, "SettingsTests/Grid"));
                Assert.True(settings.GetOperatorSetting(k => k.ShowNotificationsOnly, false, "SettingsTests/Grid"));
                ((SystemSettingsService)settings).CloneOperatorSettings("SettingsTests/Grid", "SettingsTests/Copy");
            }
            // Clone and reset are called on SystemSettingsService through casts. The copy is read
            // in this later request, so the clone must have been stored.
            using (WebHost.BeginRequest("admin"))
            {
                var settings = WebHost.Resolve<ILogic>().SystemSettings;
                Assert.Equal("Name,Version", settings.GetOperatorSetting(k => k.GridLayout, null, "SettingsTests/Copy"));
                ((SystemSettingsService)settings).ResetOperatorSettings("SettingsTests/Grid");
                // After the reset, the Grid context holds no layout, so the given default "none"
                // comes back.
                Assert.Equal("none", settings.GetOperatorSetting(k => k.GridLayout, "none", "SettingsTests/Grid"));
            }
        }

        [Fact]
        public void AThresholdSavedIsReadBack()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
                // Two rows are saved so the test can show that saving one threshold leaves the
                // other at its value.
                session.Save(new CompliancePredefinedSearch { CompliancePredefinedSearchID = 2911, SearchName = "Old hardware", AmberThreshold = 5 });
                session.Save(new CompliancePredefinedSearch { CompliancePredefinedSearchID = 2912, SearchName = "Small screens", AmberThreshold = 7 });
                var settings = WebHost.Resolve<ILogic>().SystemSettings;

                ThresholdListModel threshold = settings.GetThresholdValues().Single(t => t.CompliancePredefinedSearchID == 2911);
                threshold.AmberThreshold = 8;
                // Only the changed row is passed to SaveThresholdValues.
                settings.SaveThresholdValues(new[] { threshold });

                Assert.Equal(8, settings.GetThresholdValues().Single(t => t.CompliancePredefinedSearchID == 2911).AmberThreshold);
                Assert.Equal(7, settings.GetThresholdValues().Single(t => t.CompliancePredefinedSearchID == 2912).AmberThreshold);
            }
        }

        [Fact]
        public void AlertsAreListedWithTheirTypesAndMessages()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
                // Message holds a {0} placeholder filled from the alert's MessageArgument. The
                // unlinked type has no placeholder, and its alert has no argument.
                session.Save(new AlertType { AlertTypeID = 2901, Name = "Settings tests expiry", Message = "Expires on {0}." });
                session.Save(new AlertType { AlertTypeID = 2902, Name = "Settings tests unlinked", Message = "Not linked." });
                // Alert ids are assigned on save and used below to filter the listing.
                var expiry = new Alert { AlertTypeID = 2901, MessageArgument = "1 May", CreationDate = new System.DateTime(2026, 5, 1) };
                var unlinked = new Alert { AlertTypeID = 2902, CreationDate = new System.DateTime(2026, 6, 1) };
                session.Save(expiry);
                session.Save(unlinked);
                IAlertsService alerts = WebHost.Resolve<ILogic>().Alerts;

                // Messages are expected with the argument filled in, and with the later-created
                // alert first.
                Assert.Equal(new[] { "Not linked.", "Expires on 1 May." }, alerts.GetAllAlerts()
                    .Where(a => a.AlertID == expiry.AlertID || a.AlertID == unlinked.AlertID).Select(a => a.AlertMessage));
                // Only types with ids above 2900 are kept, which leaves out any other alert types.
                Assert.Equal(new[] { "Settings tests expiry", "Settings tests unlinked" },
                    alerts.GetAllAlertTypes().Where(t => t.AlertTypeID > 2900).Select(t => t.Name));
            }
        }

        [Fact]
        public void TheEULAIsAgreedTo()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var eula = WebHost.Resolve<ILogic>().EULA;
                // The admin is expected to have no agreement recorded before AgreeToEULA is
                // called.
                Assert.False(eula.HasAgreedToEULA());
                eula.AgreeToEULA();
                Assert.True(eula.HasAgreedToEULA());
            }
        }

        [Fact]
        public void ProductActivationShowsNoLicenceAndNoActivatedDevicesWhenTheCheckRefuses()
        {
            using (WebHost.BeginRequest("admin"))
            {
                // Each server is built from LoadEmpty(1), named, given a server operating system
                // and saved through the persistence strategy.
                var computers = WebHost.Resolve<ComputerEditPersistenceStrategy>();
                foreach (string name in new[] { "ACTIVATION-SRV1", "ACTIVATION-SRV2" })
                {
                    ComputerPropertiesModel server = computers.LoadEmpty(1);
                    server.Name = name;
                    server.OperatingSystem = "Windows Server 2022";
                    computers.Save(server);
                }
                var activation = WebHost.Resolve<ILogic>().ProductActivation;

                // With the check refusing, both maxima are 0, while the active server count still
                // equals the number of listed active servers.
                ActiveComputerCount count = activation.GetActiveDeviceStatus();
                Assert.Equal(0, count.MaxManagedDevices);
                Assert.Equal(0, count.MaxManagedServers);
                Assert.Equal(activation.GetAllFnmpActiveServersList().Count(), count.ActiveServers);
                Assert.Contains(activation.GetAllFnmpActiveServersList(), s => s.ComputerName == "ACTIVATION-SRV2");
                // Every licence lookup is expected to come back empty or null.
                Assert.Empty(activation.GetAllFNMPLicenses());
                Assert.Empty(activation.GetFNMPServerLicenses());
                Assert.Null(activation.GetLicenseDetails().ProductVersion);
                Assert.Null(activation.GetLicensedProducts().DevicesLicensed);
                Assert.False(activation.IsStreamlinedLoginEnabled(null));
                // Streamlined login is expected to stay off both for null and for an id string.
                Assert.False(activation.IsStreamlinedLoginEnabled("9b2c5e1a-0000-4000-8000-000000000001"));
            }
        }

        [Fact]
        public void CloudProvidersAndTheSaasManagerAddressAreSavedAndIntegrationsFollowTheLicence()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var options = WebHost.Resolve<ILogic>().SystemOptions;
                // Providers are read, changed and saved as a whole model. An entry removed from
                // the list before saving is gone afterwards.
                CloudServiceProvidersOptionsModel providers = options.GetCloudServiceProviders();
                providers.Providers.Add(new CloudServiceProviderOption { Name = "Tests Cloud Options One" });
                providers.Providers.Add(new CloudServiceProviderOption { Name = "Tests Cloud Options Two" });
                // Two new, distinct names pass the uniqueness check.
                Assert.True(options.EnsureUniqueCloudServiceProviders(providers.Providers));
                options.SaveCloudServiceProviders(providers);

                providers = options.GetCloudServiceProviders();
                CloudServiceProviderOption cloud = providers.Providers.Single(p => p.Name == "Tests Cloud Options One");
                // The other provider's name in a different case fails the check, so names are
                // compared without regard to case.
                cloud.Name = "TESTS CLOUD OPTIONS TWO";
                Assert.False(options.EnsureUniqueCloudServiceProviders(providers.Providers));
                cloud.Name = "Tests Cloud Options Renamed";
                providers.Providers.RemoveAll(p => p.Name == "Tests Cloud Options Two");
                options.SaveCloudServiceProviders(providers);

                Assert.Equal(new[] { "Tests Cloud Options Renamed" }, options.GetCloudServiceProviders().Providers.Select(p => p.Name).Where(n => n.StartsWith("Tests Cloud Options")));
                // For a provider with nothing linked, the tuple holds three zero counts and the
                // provider's name.
                Assert.Equal(System.Tuple.Create(0, 0, 0, "Tests Cloud Options Renamed"), options.GetRelatedInventoryAndLicenseCountsByCloudServiceProviderID(cloud.CloudServiceProviderID));
                providers.Providers.Remove(cloud);
                options.SaveCloudServiceProviders(providers);
                Assert.DoesNotContain(options.GetCloudServiceProviders().Providers, p => p.Name.StartsWith("Tests Cloud Options"));
                // The built-in provider is still listed after these deletes.
                Assert.Contains(options.GetCloudServiceProviders().Providers, p => p.Name == "Microsoft Azure");

                // The current url is kept so it can be restored after a url with placeholders is
                // saved and read back.
                string saasUrl = options.GetSaaSManagerOptions().SaasManagerUrl;
                options.SaveSaaSManagerOptions(new SaasManagerOptionsModel { SaasManagerUrl = "https://saas.example/{orgId}/licenses/{licenseId}" });
                Assert.Equal("https://saas.example/{orgId}/licenses/{licenseId}", options.GetSaaSManagerOptions().SaasManagerUrl);
                options.SaveSaaSManagerOptions(new SaasManagerOptionsModel { SaasManagerUrl = saasUrl });
                Assert.True(options.IsOrgIdAvailable());

                // None of the three integrations is licensed in the test setup.
                Assert.False(options.IsServiceNowIntegrationLicensed());
                Assert.False(options.IsSaasManagerIntegrationLicensed());
                Assert.False(options.IsFnmpAPIIntegrationLicensed());
            }
        }

        [Fact]
        public void AnOptionSavedIsReadBack()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var options = WebHost.Resolve<ILogic>().SystemOptions;
                InventoryOptionsModel inventory = options.GetInventoryOptions();
                // Both current values are kept. The saved model flips only the first, and the
                // original model is saved back at the end.
                bool linked = inventory.LinkVMAssetsToVMHost;
                bool located = inventory.UpdateVMLocationToHost;
                options.SaveInventoryOptions(new InventoryOptionsModel { LinkVMAssetsToVMHost = !linked, UpdateVMLocationToHost = located });

                InventoryOptionsModel saved = options.GetInventoryOptions();
                Assert.Equal(!linked, saved.LinkVMAssetsToVMHost);
                Assert.Equal(located, saved.UpdateVMLocationToHost);
                options.SaveInventoryOptions(inventory);
                Assert.Equal(linked, options.GetInventoryOptions().LinkVMAssetsToVMHost);
            }
        }
    }
}
