using System;
using System.Configuration;
using System.IO;
using GalveTix.Compliance.Database.API;

namespace Welrotec.Web.Logic
{
    /// <summary>
    /// The connection strings of spreadsheet inventory sources, and where their templates are kept.
    /// </summary>
    public static class SpreadsheetConnectionHelper
    {
        /// <summary>
        /// The folder of the adapter studio's templates: the "AdapterStudioTemplatesFolderPath" application
        /// setting, else the AdapterStudioTemplates folder beside the application.
        /// </summary>
        public static string AdapterStudioTemplatesFolderPath
        {
            get
            {
                return ConfigurationManager.AppSettings["AdapterStudioTemplatesFolderPath"]
                    ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AdapterStudioTemplates");
            }
        }

        /// <summary>
        /// The text driver's connection string for the CSV files of a folder, with the character set of the format.
        /// </summary>
        public static string GetCSVConnectionString(SpreadsheetFileFormat format, string folder)
        {
            string characterSet;
            switch (format)
            {
                case SpreadsheetFileFormat.CSV_Unicode:
                    characterSet = "65001";
                    break;
                case SpreadsheetFileFormat.CSV_Arabic_Unicode:
                    characterSet = "1256";
                    break;
                case SpreadsheetFileFormat.CSV_Chinese_Unicode:
                    characterSet = "936";
                    break;
                case SpreadsheetFileFormat.CSV_Japanese_Unicode:
                    characterSet = "932";
                    break;
                default:
                    characterSet = "ANSI";
                    break;
            }
            return String.Format("Provider=Microsoft.ACE.OLEDB.12.0;Data Source={0};Extended Properties='text;HDR=Yes;FMT=CSVDelimited;CharacterSet={1}'", folder, characterSet);
        }
    }
}
