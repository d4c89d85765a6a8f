/*
 * Reads an .xlsx package with DotNetZip and LINQ to XML. Each constructor hands Open a way to get
 * the zip; Open loads the workbook, its relationships, the shared strings and the styles, and
 * records success or the exception message in CommonResult instead of throwing. Sheets are parsed
 * only when first asked for by GetSheet, then cached together with the set of their date-styled
 * cells. ReadSheetRows maps header text to column letters and reads each row by column plus row
 * number, turning date serials into text through CellText. ReadSheetData builds on ReadSheetRows
 * and fills attributed properties through ConvertCell.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using GalveTix.Compliance.Common;
using Ionic.Zip;

namespace Galvetix.Compliance.Common.Spreadsheet
{
    /// <summary>
    /// Reads the sheets of an Excel workbook (.xlsx, Office Open XML): cells by reference, and rows into
    /// objects whose properties name their column headers.
    /// </summary>
    public class SpreadsheetReader : IDisposable
    {
        private static readonly XNamespace s_Main = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
        private static readonly XNamespace s_Relationships = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
        private static readonly XNamespace s_PackageRelationships = "http://schemas.openxmlformats.org/package/2006/relationships";
        // The built-in number formats that show a date or time (m/d/yyyy, d-mmm-yy, h:mm AM/PM, m/d/yyyy h:mm, mm:ss, ...)
        private static readonly int[] s_DateFormatIDs = { 14, 15, 16, 17, 18, 19, 20, 21, 22, 45, 46, 47 };

        /// <summary>
        /// Sheet name, matched without regard to case, to its part path inside the zip; filled once
        /// by Open.
        /// </summary>
        private readonly Dictionary<string, string> m_SheetPaths = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Parsed sheets by name: cell reference to raw text. GetSheet fills this on first use, so
        /// each sheet's XML is read at most once.
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, string>> m_Sheets = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Per sheet, the references of numeric cells whose style shows a date. It is stored
        /// alongside m_Sheets, so CellText's lookup by sheet name finds an entry for any cached
        /// sheet.
        /// </summary>
        private readonly Dictionary<string, HashSet<string>> m_DateCells = new Dictionary<string, HashSet<string>>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// The shared string table in file order. A cell of type "s" holds a position in it, so the
        /// order must be kept.
        /// </summary>
        private readonly List<string> m_SharedStrings = new List<string>();
        /// <summary>
        /// Positions in cellXfs, which is what a cell's "s" attribute refers to, whose number
        /// format is a date format.
        /// </summary>
        private readonly HashSet<int> m_DateStyles = new HashSet<int>();
        private ZipFile m_Package;

        public SpreadsheetReader(Stream stream)
        {
            // Open catches exceptions from ZipFile.Read as well, so construction never throws;
            // callers must check CommonResult.
            Open(() => ZipFile.Read(stream));
        }

        public SpreadsheetReader(string filePath)
        {
            Open(() => ZipFile.Read(filePath));
        }

        /// <summary>
        /// Whether the workbook could be opened, and why not.
        /// </summary>
        public ComplianceCommonResult CommonResult { get; private set; }

        /// <summary>
        /// The text of a cell (such as "K3") of a sheet, as the workbook keeps it (a date as its serial); null where
        /// the sheet or cell is not there.
        /// </summary>
        public string FindCellValueByReference(string sheetName, string cellReference)
        {
            Dictionary<string, string> cells = GetSheet(sheetName);
            string value;
            return cells != null && cells.TryGetValue(cellReference.ToUpperInvariant(), out value) ? value : null;
        }

        /// <summary>
        /// The rows of a sheet below its header row (1-based), each read into a T: a property with a
        /// ColumnHeaderAttribute takes the cell of the column with that header. Rows without any value end the data.
        /// </summary>
        public IEnumerable<T> ReadSheetData<T>(string sheetName, int headerRow) where T : new()
        {
            var rows = new List<T>();
            // Only properties carrying a ColumnHeaderAttribute are filled, inherited attributes
            // included, and the first such attribute wins.
            var properties = typeof(T).GetProperties()
                                      .Select(p => new { Property = p, Header = p.GetCustomAttributes(typeof(ColumnHeaderAttribute), true).Cast<ColumnHeaderAttribute>().FirstOrDefault() })
                                      .Where(p => p.Header != null)
                                      .ToList();
            foreach (Dictionary<string, string> cells in ReadSheetRows(sheetName, headerRow))
            {
                // Header keys from ReadSheetRows are trimmed and case-insensitive. An attribute
                // whose name matches no header is skipped, leaving its property at its default.
                var values = properties.Where(p => cells.ContainsKey(p.Header.Name)).Select(p => new { p.Property, Value = cells[p.Header.Name] }).ToList();
                // This checks only the mapped columns, so a row with values only in other columns
                // also ends the data. If no attribute matches any header, values is empty, All is
                // true, and the result is empty.
                if (values.All(v => String.IsNullOrWhiteSpace(v.Value)))
                {
                    break;
                }
                var item = new T();
                foreach (var value in values.Where(v => !String.IsNullOrWhiteSpace(v.Value)))
                {
                    // Text that cannot be converted to the property's type throws out of
                    // ReadSheetData.
                    value.Property.SetValue(item, ConvertCell(value.Value, value.Property.PropertyType));
                }
                rows.Add(item);
            }
            return rows;
        }

        /// <summary>
        /// The rows of a sheet below its header row (1-based), each as the text of its cells (null where a cell is
        /// empty) by their column's header; a cell styled as a date is the date it shows ("s": 2026-03-09T00:00:00).
        /// A row without any value ends the data.
        /// </summary>
        public IList<Dictionary<string, string>> ReadSheetRows(string sheetName, int headerRow)
        {
            var rows = new List<Dictionary<string, string>>();
            Dictionary<string, string> cells = GetSheet(sheetName);
            if (cells == null)
            {
                return rows;
            }
            // Header row cells with null text are ignored. Headers equal after trimming and
            // case-folding collapse to one column.
            var columnsByHeader = cells.Where(c => RowOf(c.Key) == headerRow && c.Value != null)
                                       .GroupBy(c => c.Value.Trim(), StringComparer.OrdinalIgnoreCase)
                                       .ToDictionary(g => g.Key, g => ColumnOf(g.First().Key), StringComparer.OrdinalIgnoreCase);
            // The last row is the highest row number among stored cells; an empty sheet gives 0,
            // so the loop does not run. With a header in row 1 and cells down to A10, rows 2 to 10
            // are read.
            int lastRow = cells.Keys.Select(RowOf).DefaultIfEmpty(0).Max();
            for (int row = headerRow + 1; row <= lastRow; row++)
            {
                // The reference is column letters plus row number, such as "C" and 5 giving "C5";
                // a cell that is not stored gives null.
                var values = columnsByHeader.ToDictionary(c => c.Key, c => CellText(sheetName, cells, c.Value + row), StringComparer.OrdinalIgnoreCase);
                if (values.Values.All(String.IsNullOrWhiteSpace))
                {
                    // Data after the first fully blank row is never read.
                    break;
                }
                rows.Add(values);
            }
            return rows;
        }

        public void Dispose()
        {
            // Setting the field to null makes a second Dispose do nothing.
            if (m_Package != null)
            {
                m_Package.Dispose();
                m_Package = null;
            }
        }

        private void Open(Func<ZipFile> read)
        {
            try
            {
                m_Package = read();
                XDocument workbook = ReadPart("xl/workbook.xml");
                XDocument relationships = ReadPart("xl/_rels/workbook.xml.rels");
                // Sheet names can only be resolved to parts through both of these, at their fixed
                // paths.
                if (workbook == null || relationships == null)
                {
                    CommonResult = new ComplianceCommonResult(false, "The file is not an Excel workbook.", null);
                    return;
                }
                // Relationship Id to Target. Duplicate Ids make ToDictionary throw, which the
                // catch below reports as a failure.
                var targets = relationships.Root.Elements(s_PackageRelationships + "Relationship")
                                           .ToDictionary(r => (string)r.Attribute("Id"), r => (string)r.Attribute("Target"));
                foreach (XElement sheet in workbook.Root.Descendants(s_Main + "sheet"))
                {
                    string target;
                    // A sheet whose r:id has no relationship is left out, so it reads as missing.
                    if (targets.TryGetValue((string)sheet.Attribute(s_Relationships + "id"), out target))
                    {
                        // Relative targets lie under "xl/", so "worksheets/sheet1.xml" becomes
                        // "xl/worksheets/sheet1.xml". Absolute ones lose the leading slash:
                        // "/xl/worksheets/sheet1.xml" becomes "xl/worksheets/sheet1.xml".
                        m_SheetPaths[(string)sheet.Attribute("name")] = target.StartsWith("/") ? target.TrimStart('/') : "xl/" + target;
                    }
                }
                XDocument sharedStrings = ReadPart("xl/sharedStrings.xml");
                if (sharedStrings != null)
                {
                    // All t elements of an si are joined, so rich-text runs become one string.
                    m_SharedStrings.AddRange(sharedStrings.Root.Elements(s_Main + "si")
                                                         .Select(si => String.Concat(si.Descendants(s_Main + "t").Select(t => t.Value))));
                }
                XDocument styles = ReadPart("xl/styles.xml");
                if (styles != null)
                {
                    // Date formats are the built-in IDs plus each custom numFmt whose code passes
                    // IsDateFormatCode.
                    var dateFormats = new HashSet<int>(s_DateFormatIDs.Concat(styles.Root.Elements(s_Main + "numFmts").Elements(s_Main + "numFmt")
                                                                                  .Where(f => IsDateFormatCode((string)f.Attribute("formatCode")))
                                                                                  .Select(f => (int)f.Attribute("numFmtId"))));
                    // An xf's position in cellXfs is the style index. A missing numFmtId counts as
                    // 0, which is not a date format.
                    m_DateStyles.UnionWith(styles.Root.Elements(s_Main + "cellXfs").Elements(s_Main + "xf")
                                                 .Select((xf, index) => dateFormats.Contains((int?)xf.Attribute("numFmtId") ?? 0) ? index : -1)
                                                 .Where(index => index >= 0));
                }
                // Shared strings and styles are optional; only the workbook and its relationships
                // are required.
                CommonResult = new ComplianceCommonResult(true, String.Empty, null);
            }
            catch (Exception ex)
            {
                // On failure, m_SheetPaths may be partly filled already.
                CommonResult = new ComplianceCommonResult(false, ex.Message, null);
            }
        }

        private XDocument ReadPart(string path)
        {
            ZipEntry entry = m_Package[path];
            if (entry == null)
            {
                return null;
            }
            using (var content = new MemoryStream())
            {
                // The extracted content is rewound because XDocument.Load reads from the stream's
                // current position.
                entry.Extract(content);
                content.Position = 0;
                return XDocument.Load(content);
            }
        }

        private Dictionary<string, string> GetSheet(string sheetName)
        {
            Dictionary<string, string> cells;
            if (m_Sheets.TryGetValue(sheetName, out cells))
            {
                return cells;
            }
            string path;
            // An unknown name or missing part gives null and is not cached, so every later call
            // looks again.
            XDocument sheet = m_SheetPaths.TryGetValue(sheetName, out path) ? ReadPart(path) : null;
            if (sheet == null)
            {
                return null;
            }
            cells = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var dates = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (XElement cell in sheet.Root.Descendants(s_Main + "c"))
            {
                string type = (string)cell.Attribute("t");
                string value;
                // Inline strings keep their text inside the cell; other cells keep it in v.
                if (type == "inlineStr")
                {
                    value = String.Concat(cell.Descendants(s_Main + "t").Select(t => t.Value));
                }
                else
                {
                    value = (string)cell.Element(s_Main + "v");
                    if (type == "s" && value != null)
                    {
                        // A shared-string index that is not a number or out of range throws here.
                        value = m_SharedStrings[Int32.Parse(value, CultureInfo.InvariantCulture)];
                    }
                }
                // A cell without v is stored as null.
                cells[(string)cell.Attribute("r")] = value;
                // Only numeric cells, with no t or t="n", can be dates. A missing style counts as
                // style 0.
                if ((type == null || type == "n") && m_DateStyles.Contains((int?)cell.Attribute("s") ?? 0))
                {
                    dates.Add((string)cell.Attribute("r"));
                }
            }
            m_Sheets[sheetName] = cells;
            m_DateCells[sheetName] = dates;
            return cells;
        }

        private static string FindCell(Dictionary<string, string> cells, string reference)
        {
            string value;
            return cells.TryGetValue(reference, out value) ? value : null;
        }

        private string CellText(string sheetName, Dictionary<string, string> cells, string reference)
        {
            string value = FindCell(cells, reference);
            double serial;
            // A date-styled cell holding 45000.5 becomes noon of that day in "s" form
            // (yyyy-MM-ddTHH:mm:ss). Text that does not parse as a number is returned unchanged.
            return m_DateCells[sheetName].Contains(reference) && Double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out serial)
                ? DateTime.FromOADate(serial).ToString("s", CultureInfo.InvariantCulture)
                : value;
        }

        /// <summary>
        /// Whether a number format shows a date or time: it has a day, month, year, hour or second outside its quoted
        /// text, escaped characters and bracketed colours and conditions.
        /// </summary>
        private static bool IsDateFormatCode(string formatCode)
        {
            // Quoted text, escaped characters and bracketed parts are removed first. "yyyy-mm-dd"
            // keeps y, m and d and so is a date; "[Red]0.00" and "0 \"days\"" are left without
            // letters and are not.
            return Regex.IsMatch(Regex.Replace(formatCode ?? String.Empty, @"""[^""]*""|\\.|\[[^\]]*\]", String.Empty), "[dmyhs]", RegexOptions.IgnoreCase);
        }

        private static int RowOf(string reference)
        {
            // The first run of digits, so "AB12" gives 12; a reference without digits throws.
            return Int32.Parse(Regex.Match(reference, @"\d+").Value, CultureInfo.InvariantCulture);
        }

        private static string ColumnOf(string reference)
        {
            // The leading letters, upper-cased, so "ab12" gives "AB".
            return Regex.Match(reference, @"^[A-Za-z]+").Value.ToUpperInvariant();
        }

        private static object ConvertCell(string value, Type type)
        {
            if (type == typeof(string))
            {
                return value;
            }
            if (type == typeof(int))
            {
                // Parsing through double accepts "3" and "2.0". Math.Round rounds halves to even,
                // so "2.5" gives 2 and "3.5" gives 4.
                return (int)Math.Round(Double.Parse(value, CultureInfo.InvariantCulture));
            }
            // Other types use their TypeDescriptor converter with the invariant culture; for
            // example, a DateTime property can take the "s" text that CellText makes of a date
            // cell.
            return TypeDescriptor.GetConverter(type).ConvertFromInvariantString(value);
        }
    }
}
