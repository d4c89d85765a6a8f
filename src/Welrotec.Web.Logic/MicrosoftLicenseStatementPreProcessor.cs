/*
 * Reads a license statement spreadsheet and turns its summary rows into an XML string. Each
 * instance is one row, mapped from the sheet by the ColumnHeader attributes. The same class also
 * drives the read: ImportMLS opens a SpreadsheetReader, and GetSheetData checks the reader's own
 * result. ReadSheetData then loads rows from the sheet named by Resources.PivotData starting at
 * row 10, reads the baseline date from cell K3, and keeps only the "All Countries" rows. The
 * reader's ComplianceCommonResult carries the outcome, with the XML as its data on success.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using Welrotec.Web.Logic.Properties;
using Galvetix.Compliance.Common.Spreadsheet;
using GalveTix.Compliance.Common;

namespace Welrotec.Web.Logic
{
    [XmlType("LicenseSummary")]
    public class MicrosoftLicenseStatementPreProcessor
    {
        private const int c_StartingRow = 10;
        private const string c_BaselineDateCellReference = "K3";
        private const string c_AllCountries = "All Countries";


        [ColumnHeader("Product Pool")]
        public string ProductPool { get; set; }

        [ColumnHeader("License Product Family")]
        public string LicenseProductFamily { get; set; }

        [ColumnHeader("License Version")]
        public string LicenseVersion { get; set; }

        [ColumnHeader("Effective License Quantity")]
        public int LicenseEffectiveQuantity { get; set; }

        [ColumnHeader("Upgrade License Quantity")]
        public int UpgradeLicenseQuantity { get; set; }

        [ColumnHeader("Upgrade License Quantity (w/ Maintenance)")]
        public int UpgradeLicenseQuantitywithMaintenance { get; set; }

        [ColumnHeader("Active SA Quantity")]
        public int ActiveSAQuantity { get; set; }

        [ColumnHeader("Country of Usage")]
        public string CountryofUsage { get; set; }

        [ColumnHeader("Expiring SA 0 - 12 Months")]
        public int ExpiringSA012Months { get; set; }

        [ColumnHeader("Expiring SA 12 - 24 Months")]
        public int ExpiringSA1224Months { get; set; }

        [ColumnHeader("Expiring SA > 24 Months")]
        public int ExpiringSA24Months { get; set; }

        /// <summary>
        /// A null stream returns a failed result instead of throwing. The reader is disposed after
        /// GetSheetData has built the result.
        /// </summary>
        public ComplianceCommonResult ImportMLS(Stream fileStream)
        {
            if (fileStream != null)
            {
                using (var reader = new SpreadsheetReader(fileStream))
                {
                    return GetSheetData(reader);
                }
            }
            return new ComplianceCommonResult(false, "The file stream was not provided", null);
        }


        private ComplianceCommonResult GetSheetData(SpreadsheetReader reader)
        {
            // The result object belongs to the reader. If opening the file already failed, it is
            // returned unchanged and no rows are read.
            ComplianceCommonResult result = reader.CommonResult;
            if (result.Success)
            {
                ReadSheetData(reader, result);
            }
            return result;
        }

        public ComplianceCommonResult ImportMLS(string filePath)
        {
            // Null, empty and whitespace-only paths return a failed result without opening
            // anything.
            if ((filePath != null)
            && (!String.IsNullOrWhiteSpace(filePath)))
            {
                using (var reader = new SpreadsheetReader(filePath))
                {
                    return GetSheetData(reader);
                }
            }
            return new ComplianceCommonResult(false, "The Microsoft License Summary file was not provided.", null);
        }

        private ComplianceCommonResult ReadSheetData(SpreadsheetReader reader, ComplianceCommonResult result)
        {
            var cachedData = reader.ReadSheetData<MicrosoftLicenseStatementPreProcessor>(Resources.PivotData, c_StartingRow);
            // When no rows are found, the result is switched to failure with the NoRows message.
            if (cachedData.Count() > 0)
            {

                string baseLineDate = GetBaselineDate(reader, result);

                // A K3 value that cannot be read as a date comes back empty and is reported with
                // the invalid-date message.
                if (baseLineDate != String.Empty)
                {
                    // Per-country rows are dropped and only the aggregated "All Countries" rows
                    // are exported. If no rows pass the filter, the XML still holds the baseline
                    // date with an empty list.
                    var filteredData = cachedData
                                    .Where(row => row.CountryofUsage == c_AllCountries)
                                    .ToList();

                    var xmlData = ToXML(baseLineDate, filteredData);

                    if (!String.IsNullOrEmpty(xmlData))
                    {
                        result.SetResult(true, Resources.PurchaseUpload_MLS_PreProcessed_Success, xmlData);
                    }
                    else
                    {
                        result.SetResult(false, Resources.PurchaseUpload_MLS_InvalidDateCell, null);
                    }
                }
                else
                {
                    result.SetResult(false, Resources.PurchaseUpload_MLS_InvalidDateCell, null);
                }

            }
            else if (result.Success)
            {
                result.SetResult(false, Resources.PurchaseUpload_MLS_NoRows, null);
            }

            return result;
        }

        private static string GetBaselineDate(SpreadsheetReader reader, ComplianceCommonResult result)
        {

            string baseLineDate = reader.FindCellValueByReference(Resources.PivotData, c_BaselineDateCellReference);

            DateTime outputDate;
            // K3 may hold date text or a spreadsheet serial number. Text that DateTime.TryParse
            // accepts in the current culture is returned exactly as written. Otherwise a number is
            // treated as an OLE Automation date: for 45000.5 the whole part picks the day and the
            // fraction the time, which the format then drops. Anything else becomes empty.
            if (!DateTime.TryParse(baseLineDate, out outputDate))
            {
                double date;
                if (Double.TryParse(baseLineDate, out date))
                {
                    // The "/" in this format is replaced by the current culture's date separator,
                    // so the output is not always slash-separated.
                    baseLineDate = DateTime.FromOADate(date).ToString("yyyy/MM/dd");
                }
                else
                {
                    baseLineDate = string.Empty;
                }
            }
            return baseLineDate;
        }

        private string ToXML(string baseLineDate, List<MicrosoftLicenseStatementPreProcessor> collection)
        {
            if (!String.IsNullOrEmpty(baseLineDate))
            {
                MicrosoftPivotData entireObject;
                entireObject = new MicrosoftPivotData();
                entireObject.BaselineDate = baseLineDate;
                entireObject.Licenses = collection;

                // The wrapper is serialized rather than the list itself, so the baseline date
                // travels with the rows in one XML document.
                var serializer = new XmlSerializer(entireObject.GetType());
                using (var sw = new StringWriter())
                {
                    serializer.Serialize(sw, entireObject);

                    return sw.ToString();
                }
            }

            return null;
        }

        public override string ToString()
        {
            PropertyInfo[] properties = typeof(MicrosoftLicenseStatementPreProcessor).GetProperties();
            // Joins every public property value of this row with commas, in the order
            // GetProperties returns them. Null values become empty text.
            return String.Join(",", properties.Select(x => x.GetValue(this, null)));
        }
    }
}
