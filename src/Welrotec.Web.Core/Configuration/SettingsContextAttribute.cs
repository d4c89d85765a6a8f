using System;

namespace Welrotec.Web.Core.Configuration
{
    /// <summary>
    /// The context under which an operator setting is kept, where it is not the page's.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class SettingsContextAttribute : Attribute
    {
        public SettingsContextAttribute(string settingsContext)
        {
            SettingsContext = settingsContext;
        }

        public string SettingsContext { get; private set; }
    }
}
