/*
 * Holds the settings for external services, deserialized from JSON, with one ServicesConfig
 * section exposed as Technopedia. LoadConfiguration looks for ExternalServicesConfig.json in three
 * folders relative to the executing assembly and passes the first path that exists to
 * Load(string). Load(string) opens that file and hands the stream to Load(Stream), which
 * deserializes it with FromJson. Decrypt turns a base64 string that was protected with
 * ProtectedData back into UTF-8 text.
 */
using Welrotec.Import.Services.Utility;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace Welrotec.Web.Logic.Configuration
{
    public class ExternalServicesConfig
    {
        public ExternalServicesConfig()
        {
            // Start with an empty section so Technopedia is not null on a newly constructed
            // instance.
            Technopedia = new ServicesConfig();
        }

        public ServicesConfig Technopedia { get; set; }

        public static ExternalServicesConfig Load(string configPath)
        {

            Ensure.NotEmpty(configPath, "configPath");

            // Load configuration options.
            try
            {
                // The stream is disposed as soon as Load(Stream) returns, so deserialization has
                // to finish inside this block.
                using (Stream configStream = System.IO.File.OpenRead(configPath))
                {
                    return Load(configStream);
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a missing file or malformed JSON, is rethrown with the path
                // in the message. The original exception appears only as text in that message, not
                // as InnerException.
                throw new Exception(String.Format("Cannot load configuration file '{0}'. error was {1}", configPath, ex));
            }
        }

        public static ExternalServicesConfig Load(Stream configStream)
        {
            var config = configStream.FromJson<ExternalServicesConfig>();
            return config;
        }

        public static ExternalServicesConfig LoadConfiguration()
        {
            Assembly currentAssembly = System.Reflection.Assembly.GetExecutingAssembly();
            string currentAssemblyDir = System.IO.Path.GetDirectoryName(new Uri(currentAssembly.CodeBase).LocalPath ?? currentAssembly.Location);
            const string configFileName = "ExternalServicesConfig.json";

            // The candidates are checked in this order, and the first one that exists is used. A
            // copy next to the assembly therefore takes precedence over the App_Data copies.
            string[] possibleConfigPaths = new string[] {
                Path.Combine(currentAssemblyDir, configFileName),
                Path.Combine(currentAssemblyDir, "App_Data", configFileName),
                Path.Combine(currentAssemblyDir, "..\\..\\..\\", "App_Data", configFileName)
            };

            string configPath = possibleConfigPaths.FirstOrDefault(path => File.Exists(path));
            if (configPath != null)
            {
                return ExternalServicesConfig.Load(configPath);
            }
            else
            {
                throw new Exception(string.Format("Cannot find configuration file '{0}'", configFileName));
            }
        }

        /// <summary>
        /// Null or empty input returns defaultValue without trying to decrypt.
        /// </summary>
        public string Decrypt(string encryptedValue, string defaultValue = null)
        {
            var data = defaultValue;
            if (!string.IsNullOrEmpty(encryptedValue))
            {
                try
                {
                    var rawData = Convert.FromBase64String(encryptedValue);
                    // Only data protected for the current Windows user can be unprotected here.
                    // Data protected under another account fails, and that failure is rethrown
                    // below with the original exception kept as InnerException.
                    var decryptedRawData = ProtectedData.Unprotect(rawData, null, DataProtectionScope.CurrentUser);
                    data = Encoding.UTF8.GetString(decryptedRawData);
                }
                catch (Exception ex)
                {
                    throw new Exception(String.Format("Could not decrypt value: {0}", ex.Message), ex);
                }
            }
            return data;
        }

        public void Validate()
        {
        }
    }
}
