/*
 * Imports license key rows from an uploaded CSV stream into an ImportRecordCollection. RunImport
 * logs the import and calls ParseFileForImport. That method creates a GUID-named folder under
 * App_Data/LicenseKeys and rewrites the upload there line by line through
 * CSVPreprocessor.AddQuotes. It then reads the result back with CsvReader, pairing each cell with
 * the header in the same column. The working folder is deleted in a finally block, and resolving
 * it uses HttpContext.Current, so imports must run inside an ASP.NET request.
 */
using Welrotec.Common.Logging;
using Kent.Boogaart.KBCsv;
using GalveTix.Compliance.Common;
using GalveTix.Compliance.Logic.Core.API;
using System;
using System.IO;
using System.Text;
using System.Web;


namespace Welrotec.Web.Logic
{
    public class ImportHelper
    {
        private const string c_LicenseKeys_Directory_Name = @"LicenseKeys";
        private const string c_LicenseKeys_File_Name = @"source";
        private const string c_LicenseKeyImport_Name = "License Keys";

        private static readonly ILogger log = LogManager.GetLogger<ImportHelper>();

        private ImportTypeEnum.ImportType m_ImportType;
        public ImportTypeEnum.ImportType ImportType
        {
            get
            {
                return m_ImportType;
            }
            // Setting the type also sets keyFieldName. Only LicenseKey maps to a field name; any
            // other value leaves the previous field name unchanged.
            set
            {
                m_ImportType = value;
                switch (value)
                {
                    case ImportTypeEnum.ImportType.LicenseKey:
                        keyFieldName = "LicenseKeyValue";
                        break;
                    default:
                        break;
                }
            }
        }

        private string keyFieldName = string.Empty;

        public ImportHelper(ImportTypeEnum.ImportType p_ImportType)
        {
            // Assigning through the property, rather than the field, runs the setter so
            // keyFieldName gets filled in.
            this.ImportType = p_ImportType;
        }

        /// <summary>
        /// Each source line is quoted by AddQuotes and written out as UTF-16 (Encoding.Unicode).
        /// Empty lines come back as null and are neither written nor counted, and the header line
        /// is included in the count. FileMode.OpenOrCreate does not truncate an existing file, so
        /// tempFileName must be a new file, which the per-import GUID folder provides.
        /// </summary>
        public static int ParseCSVForRecordCountAndQuotes(Stream sourceStream, String tempFileName)
        {
            int count = 0;
            using (FileStream fileStream = new FileStream(tempFileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None))
            {
                using (StreamWriter fileStreamWriter = new StreamWriter(fileStream, Encoding.Unicode))
                {
                    using (System.IO.StreamReader textReader = new StreamReader(sourceStream))
                    {
                        // Starting with an empty string rather than null lets the loop run at
                        // least once. ReadLine returns null at the end of the stream, which ends
                        // the loop.
                        string inputLine = string.Empty;
                        while (inputLine != null)
                        {
                            inputLine = textReader.ReadLine();
                            if (inputLine != null)
                            {
                                string sanitizedInputLine = CSVPreprocessor.AddQuotes(inputLine);
                                if (sanitizedInputLine != null)
                                {
                                    count++;
                                    fileStreamWriter.WriteLine(sanitizedInputLine);
                                }
                            }
                        }
                    }
                }
            }
            return count;
        }

        public ImportRecordCollection RunImport(Stream fileStream, string fileName)
        {
            ImportRecordCollection importedItems = new ImportRecordCollection();
            try
            {
                log.Info("Importing {0} from {1}", c_LicenseKeyImport_Name, fileName);
                ParseFileForImport(importedItems, fileStream, fileName);
            }
            catch (Exception parseEx)
            {
                log.Error("Importing {0} failed from {1}. Exception: {2}", c_LicenseKeyImport_Name, fileName, parseEx.ToString());
                throw;
            }
            return importedItems;
        }

        private bool ParseFileForImport(ImportRecordCollection importedObjects, Stream fileStream, String fileName)
        {
            Guid guid = Guid.NewGuid();
            String path = CreateWorkingDirectory(guid);
            string fileExtension = Path.GetExtension(fileName);
            string fullWorkingPath = Path.Combine(path, c_LicenseKeys_File_Name + fileExtension);
            try
            {
                // The returned count is not used here; this call only produces the quoted working
                // file.
                ParseCSVForRecordCountAndQuotes(fileStream, fullWorkingPath);
                using (CsvReader reader = new CsvReader(fullWorkingPath))
                {
                    // The first line is treated as the header, and every later line becomes one
                    // record.
                    HeaderRecord headers = reader.ReadHeaderRecord();
                    int recordCount = 0;
                    while (reader.HasMoreRecords)
                    {
                        NameValueCollection recordDetails = new NameValueCollection();

                        DataRecord record = reader.ReadDataRecord();
                        for (int i = 0; i < headers.Count; i++)
                        {
                            object recordValue = record.GetValueOrNull(i);
                            object headerValue = headers.GetValueOrNull(i);
                            // A column is added only when both its value and its header are
                            // non-null. A record can therefore end up with fewer properties than
                            // there are headers.
                            if ((recordValue != null) && (headerValue != null))
                            {
                                recordDetails.Add(new NameValue((string)headerValue, (string)recordValue));
                            }
                        }

                        // The counter is incremented before use, so the first data row is named
                        // "Record 1".
                        importedObjects.Add(new ImportRecord("Record " + ++recordCount, recordDetails));
                    }
                }
            }
            catch
            {
                log.Error(@"Import failed for {0}: {1} to {2}", c_LicenseKeyImport_Name, fileName, path);
                throw;
            }
            finally
            {
                // The recursive delete removes the working file and folder on both success and
                // failure. If the delete itself throws, that exception replaces any exception from
                // the try block.
                Directory.Delete(path, true);
            }
            return true;
        }

        private string GetWorkingDirectory(Guid guid)
        {
            string workingDirectory;
            string dir = String.Concat(Path.DirectorySeparatorChar.ToString(), c_LicenseKeys_Directory_Name);
            if (dir.StartsWith(Path.DirectorySeparatorChar.ToString()))
            {//local application
                // dir begins with the directory separator, so it is mapped under the site's
                // ~/App_Data folder by the current request's server.
                workingDirectory = HttpContext.Current.Server.MapPath(@"~/App_Data" + dir);
            }
            else
            {//optional
                if (Path.IsPathRooted(dir))
                {
                    workingDirectory = dir;
                }
                else
                {
                    log.Error("The path '{0}' is not a valid absolute path.", dir);
                    throw new Exception(String.Format("The path '{0}' is not a valid absolute path.", dir));
                }
            }

            // Each import gets its own GUID subfolder, so concurrent uploads do not share a
            // working file.
            workingDirectory = Path.Combine(workingDirectory, guid.ToString());
            return workingDirectory;
        }

        private string CreateWorkingDirectory(Guid guid)
        {
            string workingDirectory = GetWorkingDirectory(guid);
            if (!Directory.Exists(workingDirectory))
            {
                // CreateDirectory also creates the LicenseKeys parent folder if it does not exist
                // yet.
                Directory.CreateDirectory(workingDirectory);
            }
            return workingDirectory;

        }

    }
}
