using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;

namespace Welrotec.Common.Logging
{
    /// <summary>
    /// The logging set-up: where log files are written and the properties that tag the current context's log lines.
    /// </summary>
    public static class LoggingConfigurator
    {
        [ThreadStatic]
        private static Dictionary<string, string> s_ContextProperties;

        /// <summary>
        /// The folder that log files are written under: the "LoggingConfigPath" application setting, or a
        /// Logs folder in the temporary folder.
        /// </summary>
        public static string LoggingConfigPath
        {
            get
            {
                return ConfigurationManager.AppSettings["LoggingConfigPath"] ?? Path.Combine(Path.GetTempPath(), "Welrotec", "Logs");
            }
        }

        public static void SetContextLoggerProperty(string name, string value)
        {
            if (s_ContextProperties == null)
            {
                s_ContextProperties = new Dictionary<string, string>();
            }
            s_ContextProperties[name] = value;
        }
    }
}
