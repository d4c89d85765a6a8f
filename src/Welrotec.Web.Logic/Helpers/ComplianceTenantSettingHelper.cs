using System;
using System.Linq;
using System.Collections.Generic;
using GalveTix.Compliance.Database.API;

namespace Welrotec.Web.Logic.Helpers
{
    /// <summary>
    /// Reads the tenant settings once in the constructor and answers every lookup from that
    /// snapshot; later database changes are not seen.
    /// </summary>
    public class ComplianceTenantSettingHelper : IComplianceTenantSettingHelper
    {
        protected IComplianceDatabaseLayer _databaseLayer;
        protected List<ComplianceTenantSetting> _settings;

        /// <summary>
        /// Gets the settings.
        /// </summary>
        /// <param name="databaseLayer">The database layer.</param>
        /// <param name="settingIdsToLoad">An id array of the specific settings to get.</param>
        public ComplianceTenantSettingHelper(IComplianceDatabaseLayer databaseLayer, int[] settingIdsToLoad)
        {
            _databaseLayer = databaseLayer;
            var _unfiltered_settings = _databaseLayer.ComplianceTenantSetting.GetAll();
            // A null or empty id array means every setting is kept.
            _settings = _unfiltered_settings.Where(ct => settingIdsToLoad == null
                || !settingIdsToLoad.Any()
                || settingIdsToLoad.Contains(ct.SettingNameID)).ToList();
        }

        /// <summary>
        /// Gets all the settings.
        /// </summary>
        /// <param name="databaseLayer">The database layer.</param>
        public ComplianceTenantSettingHelper(IComplianceDatabaseLayer databaseLayer)
        {
            _databaseLayer = databaseLayer;
            var settingsCollection = _databaseLayer.ComplianceTenantSetting.GetAll();
            _settings = settingsCollection.ToList();
        }

        public string GetSettingValueOrEmpty(int settingNameId)
        {
            // If several rows share an id, the first one wins.
            ComplianceTenantSetting setting = _settings.FirstOrDefault(st => st.SettingNameID == settingNameId);
            if (setting == null)
            {
                // A missing setting and an empty value look the same to callers.
                return string.Empty;
            }

            return setting.SettingValue;
        }

        /// <summary>
        /// Gets an integer from the setting's value if it exists, else it returns null.
        /// </summary>
        /// <param name="settingNameId">The name of the setting.</param>
        public Nullable<int> GetSettingValueInt(int settingNameId)
        {
            int value;
            // Missing, empty and non-numeric values all give null.
            if (!Int32.TryParse(GetSettingValueOrEmpty(settingNameId), out value))
            {
                return null;
            }
            return value;
        }

        /// <summary>
        /// Gets an integer from the setting's value if it exists, else it returns zero.
        /// If you need to check if the setting exists or not then use the method GetSettingValueInt()
        /// </summary>
        /// <param name="settingNameId">The name of the setting.</param>
        public int GetSettingValueIntOrZero(int settingNameId)
        {
            int value;
            if (!Int32.TryParse(GetSettingValueOrEmpty(settingNameId), out value))
            {
                return 0;
            }
            return value;
        }

        /// <summary>
        /// Gets a boolean value from the setting's value if it exists and is the value "1", else it returns false.
        /// </summary>
        /// <param name="settingNameId">The name of the setting.</param>
        public bool GetSettingValueBool(int settingNameId)
        {
            // Only the exact string "1" counts as true; "true", " 1" and "0" are all false.
            return GetSettingValueOrEmpty(settingNameId).Equals("1");
        }
    }
}
