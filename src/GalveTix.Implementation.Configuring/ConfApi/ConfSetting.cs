using System.Configuration;

namespace GalveTix.Implementation.Configuring.ConfApi
{
    /// <summary>
    /// A configuration setting: the application setting of its name, else its default.
    /// </summary>
    public class ConfSetting
    {
        private readonly string m_Name;
        private readonly string m_Default;

        public ConfSetting(string name, string defaultValue)
        {
            m_Name = name;
            m_Default = defaultValue;
        }

        public string Value
        {
            get { return ConfigurationManager.AppSettings[m_Name] ?? m_Default; }
        }

        public static explicit operator string(ConfSetting setting)
        {
            return setting.Value;
        }
    }
}
