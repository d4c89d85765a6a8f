namespace Welrotec.Web.Logic.Helpers
{
    /// <summary>
    /// Interface for getting setting value from database
    /// </summary>
    public interface IComplianceTenantSettingHelper
    {
        /// <summary>
        /// Gets the setting value
        /// If no database object is found, then it will return empty.
        /// </summary>
        /// <param name="settingNameId">The setting name identifier.</param>
        /// <returns></returns>
        string GetSettingValueOrEmpty(int settingNameId);

        /// <summary>
        /// Gets the setting value int.
        /// </summary>
        /// <param name="settingNameId">The setting name identifier.</param>
        /// <returns></returns>
        int? GetSettingValueInt(int settingNameId);

        /// <summary>
        /// Gets the setting value int.
        /// </summary>
        /// <param name="settingNameId">The setting name identifier.</param>
        /// <returns></returns>
        int GetSettingValueIntOrZero(int settingNameId);

        /// <summary>
        /// Gets the setting value bool.
        /// </summary>
        /// <param name="settingNameId">The setting name identifier.</param>
        /// <returns></returns>
        bool GetSettingValueBool(int settingNameId);
    }
}
