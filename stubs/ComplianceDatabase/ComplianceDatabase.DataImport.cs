// Stand-in for the product's SQL Server compliance database (part of the database stand-in in
// stubs/ComplianceDatabase): the data imports. The batch process engine's business importer (MGSBI) and its
// inventory spreadsheet import, which run the imports that the web logic queues, are not among the program's
// files: RunQueuedBusinessImports stands in for them. It reads the files that an upload left in its working
// directory (the source file, the schema.ini that types its columns and the mgsbi.xml that configures the
// import), writes the rows to the store as the importer's SQL does, and records the execution with what it
// imported and rejected, and the name of the file it imported.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;
using GalveTix.Implementation.Configuring.ConfApi;
using Galvetix.Compliance.Common.Spreadsheet;
using Kent.Boogaart.KBCsv;
using Welrotec.BatchProcessing.Data;
using Welrotec.MessageQueue;
using Welrotec.Web.Logic.Services.BatchProcesses;

namespace GalveTix.Compliance.Database.Impl.API
{
    public static partial class ComplianceDatabase
    {
        private const string c_BatchProcessIncomingQueue = "fnmsBatchProcessIncoming";

        /// <summary>
        /// The purchase order line columns that an IBM Passport Advantage report's columns are imported into.
        /// </summary>
        private static readonly Dictionary<string, string> s_IBMPurchaseOrderColumns = new Dictionary<string, string>
        {
            { "PO Number", "Sales order number" },
            { "Date", "Sales order date" },
            { "Description", "Part description" },
            { "SKU", "Part number" },
            { "Qty", "Quantity" }
        };

        private static readonly string[] s_MessageFieldNames = { "FileName", "ExecuteProcessing", "DeploymentTest", "GroupTypeID", "Spreadsheet" };

        /// <summary>
        /// Runs the business imports (purchase order lines, IBM Passport Advantage purchases, enterprise groups, user assignments) and one-off
        /// inventory spreadsheet imports that are queued and not yet run, as the batch process engine would: each gets a BatchProcessExecution keyed by its
        /// task, completed with the count of rows imported and the reason of each row rejected, or failed with
        /// the error that stopped it.
        /// </summary>
        public static void RunQueuedBusinessImports(XpoSession session)
        {
            var importTypes = new[]
            {
                (int)BatchProcessExecutionType.PurchaseOrderLineImport,
                (int)BatchProcessExecutionType.IBMPassportAdvantageImport,
                (int)BatchProcessExecutionType.EnterpriseGroupImport,
                (int)BatchProcessExecutionType.UserAssignmentImport,
                (int)BatchProcessExecutionType.InventoryImportSpreadsheet
            };
            var run = new HashSet<Guid>(session.Query<BatchProcessExecution>().Select(e => e.GUID));
            foreach (BatchProcessMessage message in QueueFactory.Instance.GetMessages<BatchProcessMessage>(c_BatchProcessIncomingQueue)
                                                                     .Where(m => importTypes.Contains(m.TaskTypeID) && !run.Contains(m.TaskID)))
            {
                var execution = new BatchProcessExecution
                {
                    BatchProcessTypeID = message.TaskTypeID,
                    GUID = message.TaskID,
                    OperatorLogin = message.OperatorLogin,
                    StartTime = DateTime.Now,
                    RawMessage = RawMessage(message)
                };
                try
                {
                    execution.Output = message.TaskTypeID == (int)BatchProcessExecutionType.InventoryImportSpreadsheet
                        ? RunInventorySpreadsheetImport(session, message.TaskID)
                        : RunBusinessImport(session, BusinessImportDirectory(message.TaskID), message.OperatorLogin);
                    execution.BatchProcessStatusID = (int)BatchProcessStatus.Completed;
                }
                catch (Exception ex)
                {
                    execution.Output = ex.Message;
                    execution.BatchProcessStatusID = (int)BatchProcessStatus.Failed;
                    execution.ReturnCode = 1;
                }
                execution.EndDate = DateTime.Now;
                session.Save(execution);
                if (message["FileName"] != null)
                {
                    session.Save(new BatchProcessExecutionData { BatchProcessExecutionID = execution.BatchProcessExecutionID, BatchProcessExecutionDataNameID = 1, DataValue = Convert.ToString(message["FileName"]) });
                }
            }
        }

        /// <summary>
        /// The message as the engine keeps it with the execution: an element per field.
        /// </summary>
        private static string RawMessage(BatchProcessMessage message)
        {
            var element = new XElement("BatchProcessMessage",
                new XElement("TaskID", message.TaskID),
                new XElement("TaskTypeID", message.TaskTypeID),
                new XElement("TenantUID", message.TenantUID),
                new XElement("OperatorLogin", message.OperatorLogin));
            element.Add(s_MessageFieldNames.Where(n => message[n] != null).Select(n => new XElement(n, message[n])));
            return element.ToString();
        }

        /// <summary>
        /// Imports a one-off inventory upload (the task is its connection's ConnectionExID) from the spreadsheets
        /// (CSV files, or Excel workbooks whose sheet is named after the file) of the connection's folder: each row
        /// of Computer is an active computer of the upload, found by name and domain or made; each row of
        /// InstallerEvidence, FileEvidence, AccessEvidence (accessed by the user it names, where that is known by
        /// name or account name) and WmiEvidence (its property value the evidence's name) is the evidence (found by its
        /// values, or made) found on the computer of the upload that the row names, and so is each row of
        /// RemoteAccessInstaller and RemoteAccessFile (the remote computer and user are held by no stored row); each
        /// row of Cluster (found by name, or made) has the row's host in it; each row of VMPool puts the virtual
        /// machine on its host, in its pool; each row of OracleDatabaseUser puts the database user (found by name, or
        /// made) on the instance of that name on the row's computer, as an inventoried user with its account status
        /// and dates. Not read: ClusterGroup and ClusterHostAffinityRule, as no stored row holds a cluster's group or
        /// a host affinity rule, and no job of the program reads one.
        /// </summary>
        private static string RunInventorySpreadsheetImport(XpoSession session, Guid connectionExID)
        {
            ComplianceConnection connection = session.Query<ComplianceConnection>().Single(c => c.ConnectionExID == connectionExID);
            string folder = BusinessImportDirectory(connectionExID) + ".oneoff";
            Func<string, IEnumerable<Dictionary<string, string>>> read = name =>
            {
                int headerRow;
                string csv = Path.Combine(folder, name + ".csv"), workbook = Path.Combine(folder, name + ".xlsx"), dateFormat = null;
                return File.Exists(csv) ? ReadCsvRows(csv, new string[0], out headerRow)
                     : File.Exists(workbook) ? ReadExcelRows(workbook, "select * from [" + name + "$]", ref dateFormat)
                     : new List<Dictionary<string, string>>();
            };
            Func<Dictionary<string, string>, string, string> field = (row, column) =>
            {
                string text;
                return row.TryGetValue(column, out text) && text.Length > 0 ? text : null;
            };
            Func<Dictionary<string, string>, string, ComplianceComputer> computerIn = (row, column) => session.Query<ComplianceComputer>()
                .FirstOrDefault(c => c.ComputerName == field(row, column) && c.DomainName == field(row, "Domain") && c.InventorySource == connection.ConnectionNameDisplayName);
            Func<Dictionary<string, string>, ComplianceComputer> computerOf = row => computerIn(row, "Computer Name");
            Func<Dictionary<string, string>, int?> userOf = row => session.Query<ComplianceUser>()
                .Where(u => field(row, "User Name") != null && new[] { u.UserName, u.SAMAccountName }.Contains(field(row, "User Name"), StringComparer.OrdinalIgnoreCase)).Select(u => (int?)u.ComplianceUserID).FirstOrDefault();
            Func<Dictionary<string, string>, Instance> instanceOf = row =>
            {
                ComplianceComputer computer = computerOf(row);
                string name = field(row, "Instance Name");
                return computer == null ? null : session.Query<Instance>().FirstOrDefault(i => i.InstanceName == name && i.ComplianceComputerID == computer.ComplianceComputerID);
            };
            int count = 0;
            foreach (Dictionary<string, string> row in read("Computer").Where(r => field(r, "Computer Name") != null))
            {
                string name = field(row, "Computer Name"), domain = field(row, "Domain");
                ComplianceComputer computer = session.Query<ComplianceComputer>().FirstOrDefault(c => c.ComputerName == name && c.DomainName == domain)
                                              ?? new ComplianceComputer { ComputerName = name, DomainName = domain, ComplianceComputerTypeID = 1 };
                computer.ComplianceComputerStatusID = (int)ComplianceComputerStatus.Active;
                computer.OperatingSystem = field(row, "Operating System") ?? computer.OperatingSystem;
                computer.SerialNoNullable = field(row, "Serial Number") ?? computer.SerialNoNullable;
                computer.ManufacturerNullable = field(row, "Manufacturer") ?? computer.ManufacturerNullable;
                computer.ModelNo = field(row, "Model") ?? computer.ModelNo;
                computer.InventorySource = connection.ConnectionNameDisplayName;
                computer.InventoryDate = DateTime.UtcNow;
                session.Save(computer);
                count++;
            }
            int evidence = ImportEvidence(session, read("InstallerEvidence").Concat(read("RemoteAccessInstaller")), computerOf,
                    row => new InstallerEvidence { DisplayName = field(row, "Display Name"), Publisher = field(row, "Publisher"), Version = field(row, "Version"), InstallerEvidenceTypeID = 1 },
                    e => new object[] { e.DisplayName, e.Publisher, e.Version }, e => e.InstallerEvidenceID,
                    (row, computerID, evidenceID) => new InstalledInstallerEvidence { ComplianceComputerID = computerID, InstallerEvidenceID = evidenceID }, i => new[] { i.ComplianceComputerID, i.InstallerEvidenceID })
                + ImportEvidence(session, read("FileEvidence").Concat(read("RemoteAccessFile")), computerOf,
                    row => new FileEvidence { FileName = field(row, "File Name"), FilePath = field(row, "File Path"), FileVersion = field(row, "File Version"), Company = field(row, "Company"), ProductName = field(row, "Product Name") },
                    e => new object[] { e.FileName, e.FilePath, e.FileVersion, e.Company, e.ProductName }, e => e.FileEvidenceID,
                    (row, computerID, evidenceID) => new InstalledFileEvidence { ComplianceComputerID = computerID, FileEvidenceID = evidenceID }, i => new[] { i.ComplianceComputerID, i.FileEvidenceID })
                + ImportEvidence(session, read("AccessEvidence"), computerOf,
                    row => new AccessEvidence { Name = field(row, "Application Name"), Publisher = field(row, "Publisher"), Version = field(row, "Version") },
                    e => new object[] { e.Name, e.Publisher, e.Version }, e => e.AccessEvidenceID,
                    (row, computerID, evidenceID) => new InstalledAccessEvidence { ComplianceComputerID = computerID, AccessEvidenceID = evidenceID, ComplianceUserID = userOf(row) },
                    i => new[] { i.ComplianceComputerID, i.AccessEvidenceID, i.ComplianceUserID ?? 0 })
                + ImportEvidence(session, read("WmiEvidence"), computerOf, row => new WMIEvidence { DisplayName = field(row, "Property Value") }, e => new object[] { e.DisplayName }, e => e.WMIEvidenceID,
                    (row, computerID, evidenceID) => new InstalledWMIEvidence { ComplianceComputerID = computerID, WMIEvidenceID = evidenceID }, i => new[] { i.ComplianceComputerID, i.WMIEvidenceID })
                + ImportEvidence(session, read("Cluster"), row => computerIn(row, "Host Computer Name"), row =>
                    {
                        ClusterType type;
                        return new Cluster
                        {
                            Name = field(row, "Cluster Name"), Namespace = field(row, "Domain"), InventoryAgent = connection.ConnectionNameDisplayName, InventoryDateNullable = DateTime.UtcNow,
                            ClusterTypeID = (int)(Enum.TryParse((field(row, "Cluster Type") ?? "").Replace(" ", ""), true, out type) ? type : ClusterType.OtherCluster)
                        };
                    }, c => new object[] { c.Name }, c => c.ClusterID,
                    (row, computerID, clusterID) => new ClusterComputer(clusterID, computerID, (int)PortStatus.Full, 0), l => new[] { l.ComplianceComputerID, l.ClusterID })
                + ImportEvidence(session, read("OracleDatabaseUser"), row => instanceOf(row) == null ? null : computerOf(row), row => new LicenseUser { UserName = field(row, "Database User Name") },
                    u => new object[] { u.Description ?? u.UserName }, u => u.LicenseUserID, (row, computerID, userID) => new InstanceUser
                    {
                        InstanceID = instanceOf(row).InstanceID, LicenseUserID = userID, AccountStatusNullable = field(row, "Account Status"),
                        CreationDateNullable = TextDate(field(row, "Created Date")), LastLogonDateNullable = TextDate(field(row, "Last Login Date"))
                    }, u => new[] { u.InstanceID, u.LicenseUserID });
            foreach (Dictionary<string, string> row in read("VMPool"))
            {
                ComplianceComputer vm = computerIn(row, "Virtual Machine Name"), host = computerIn(row, "Host Computer Name");
                if (vm != null && host != null)
                {
                    VirtualMachineInfo info = session.Query<VirtualMachineInfo>().FirstOrDefault(v => v.ComplianceComputerID == vm.ComplianceComputerID)
                                              ?? new VirtualMachineInfo { ComplianceComputerID = vm.ComplianceComputerID, ComputerName = vm.ComputerName };
                    info.HostComplianceComputerIDNullable = host.ComplianceComputerID;
                    info.HostName = host.ComputerName;
                    info.PoolName = field(row, "Pool Name");
                    session.Save(info);
                    evidence++;
                }
            }
            return String.Format("{0} computers and {1} evidence, cluster, virtual machine and database user records imported from {2}.", count, evidence, connection.ConnectionNameDisplayName);
        }

        /// <summary>
        /// Imports the evidence rows of a one-off upload: the evidence that each row describes (the one stored with the
        /// same values, else the row's) is recorded as found on the row's computer, where that is a computer of the
        /// upload and the evidence is not recorded there yet (so too a cluster, found by name, and its host, and an
        /// instance's database user). Answers the number of rows imported.
        /// </summary>
        private static int ImportEvidence<TEvidence, TInstalled>(XpoSession session, IEnumerable<Dictionary<string, string>> rows,
            Func<Dictionary<string, string>, ComplianceComputer> computerOf, Func<Dictionary<string, string>, TEvidence> evidenceOf,
            Func<TEvidence, object[]> values, Func<TEvidence, int> keyOf, Func<Dictionary<string, string>, int, int, TInstalled> install, Func<TInstalled, int[]> installedKeys)
        {
            int count = 0;
            foreach (Dictionary<string, string> row in rows)
            {
                ComplianceComputer computer = computerOf(row);
                if (computer == null)
                {
                    continue;
                }
                TEvidence read = evidenceOf(row);
                TEvidence evidence = session.Query<TEvidence>().AsEnumerable().FirstOrDefault(e => values(e).SequenceEqual(values(read)));
                if (evidence == null)
                {
                    session.Save(read);
                    evidence = read;
                }
                TInstalled installed = install(row, computer.ComplianceComputerID, keyOf(evidence));
                if (!session.Query<TInstalled>().AsEnumerable().Any(i => installedKeys(i).SequenceEqual(installedKeys(installed))))
                {
                    session.Save(installed);
                }
                count++;
            }
            return count;
        }

        /// <summary>
        /// The working directory of an upload, where the importer finds it: under the configured data import
        /// directory, as the web logic wrote it.
        /// </summary>
        private static string BusinessImportDirectory(Guid taskID)
        {
            string directory = (string)ComplianceConf.ComplianceDataImportDirectory;
            if (directory.StartsWith("/"))
            {
                directory = HttpContext.Current.Server.MapPath("~/App_Data" + directory);
            }
            return Path.Combine(directory, taskID.ToString());
        }

        /// <summary>
        /// Runs the import that mgsbi.xml configures over its source (a CSV file, or a sheet of an Excel workbook);
        /// answers the execution's output.
        /// </summary>
        private static string RunBusinessImport(XpoSession session, string workingDirectory, string operatorLogin)
        {
            XElement import = XDocument.Load(Path.Combine(workingDirectory, "mgsbi.xml")).Root.Element("Imports").Element("Import");
            string type = (string)import.Attribute("Type");
            string query = (string)import.Attribute("Query");
            string schemaPath = Path.Combine(workingDirectory, "schema.ini");
            string[] schema = File.Exists(schemaPath) ? File.ReadAllLines(schemaPath) : new string[0];
            string dateFormat = schema.Where(l => l.StartsWith("DateTimeFormat=", StringComparison.Ordinal))
                                    .Select(l => l.Substring("DateTimeFormat=".Length))
                                    .FirstOrDefault();
            string[] required = import.Elements("Object").Where(o => (string)o.Attribute("Type") == "Required")
                                      .SelectMany(o => ((string)o.Attribute("Columns")).Split(';')).ToArray();

            IList<Dictionary<string, string>> source;
            int headerRow = 1;
            switch (type)
            {
                case "CSV":
                    source = ReadCsvRows(Path.Combine(workingDirectory, Regex.Match(query, @"\[(?<file>[^\]]+)\]").Groups["file"].Value), schema, out headerRow);
                    break;
                case "EXCEL":
                    source = ReadExcelRows(Path.Combine(workingDirectory, Regex.Match((string)import.Attribute("ConnectionString"), @"Data Source=(?<file>[^;]+)").Groups["file"].Value), query, ref dateFormat);
                    break;
                default:
                    throw new NotSupportedException("Business import of type " + type);
            }
            var rows = new List<Dictionary<string, string>>();
            var rejections = new List<string>();
            for (int index = 0; index < source.Count; index++)
            {
                Dictionary<string, string> row = source[index];
                if (row.Values.All(String.IsNullOrEmpty))
                {
                    continue;
                }
                string missing = required.FirstOrDefault(c => !row.ContainsKey(c) || String.IsNullOrEmpty(row[c]));
                if (missing != null)
                {
                    rejections.Add(String.Format("Row {0} rejected: the required field '{1}' is empty.", headerRow + 1 + index, missing));
                    continue;
                }
                rows.Add(row);
            }

            string target = (string)import.Attribute("Target");
            switch (target)
            {
                case "PurchaseOrderLine":
                    ImportPurchaseOrderLines(session, rows, dateFormat, operatorLogin);
                    break;
                case "IBMPurchaseOrderLine":
                    ImportPurchaseOrderLines(session, rows.Select(r => s_IBMPurchaseOrderColumns.ToDictionary(c => c.Key, c => r.ContainsKey(c.Value) ? r[c.Value] : String.Empty)).ToList(), null, operatorLogin);
                    break;
                case "EnterpriseGroup":
                    string groupTypeQuery = import.Elements("Object").Where(o => (string)o.Attribute("Name") == "Set GroupType").Select(o => (string)o.Attribute("Query")).Single();
                    ImportEnterpriseGroups(session, rows, Int32.Parse(Regex.Match(groupTypeQuery, @"SELECT\s+(\d+)\s+AS GroupTypeID").Groups[1].Value, CultureInfo.InvariantCulture));
                    break;
                case "UserAssignment":
                    ImportUserAssignments(session, rows);
                    break;
                default:
                    throw new NotSupportedException("Business import target " + target);
            }
            return String.Join(Environment.NewLine, new[] { String.Format("{0} rows imported, {1} rows rejected.", rows.Count, rejections.Count) }.Concat(rejections));
        }

        /// <summary>
        /// The data records of a CSV file below its header, each as its fields (trimmed) by their header. The header
        /// is the first record that begins with the first column that the schema.ini names (Col1="..."), else the
        /// first record; its row number is given.
        /// </summary>
        private static IList<Dictionary<string, string>> ReadCsvRows(string path, string[] schema, out int headerRow)
        {
            string firstColumn = schema.Select(l => Regex.Match(l, "^Col1=\"(?<name>[^\"]*)\"")).Where(m => m.Success).Select(m => m.Groups["name"].Value).FirstOrDefault();
            var rows = new List<Dictionary<string, string>>();
            using (var reader = new CsvReader(path))
            {
                RecordBase header = reader.ReadHeaderRecord();
                for (headerRow = 1; firstColumn != null && reader.HasMoreRecords && !String.Equals((header.GetValueOrNull(0) ?? String.Empty).Trim(), firstColumn, StringComparison.OrdinalIgnoreCase); headerRow++)
                {
                    header = reader.ReadDataRecord();
                }
                while (reader.HasMoreRecords)
                {
                    DataRecord record = reader.ReadDataRecord();
                    rows.Add(Enumerable.Range(0, header.Count).ToDictionary(i => header[i].Trim(), i => i < record.Count ? record[i].Trim() : String.Empty, StringComparer.OrdinalIgnoreCase));
                }
            }
            return rows;
        }

        /// <summary>
        /// The rows of the sheet that the query selects from ("select * from [Sheet$]"), below its header row, each as
        /// its cells' text (trimmed) by their header, a date cell as its date. A column that the query formats as a date
        /// ("FORMAT([Date], 'yyyy/MM/dd')") is read from its date, or from a date serial as Excel keeps it, in that format.
        /// </summary>
        private static IList<Dictionary<string, string>> ReadExcelRows(string path, string query, ref string dateFormat)
        {
            var dateColumns = Regex.Matches(query, @"FORMAT\(\[(?<column>[^\]]+)\], '(?<format>[^']+)'\)").Cast<Match>().ToList();
            dateFormat = dateColumns.Select(m => m.Groups["format"].Value).FirstOrDefault() ?? dateFormat;
            using (var reader = new SpreadsheetReader(path))
            {
                IList<Dictionary<string, string>> rows = reader.ReadSheetRows(Regex.Match(query, @"from \[(?<sheet>[^\]]+)\$\]").Groups["sheet"].Value, 1);
                foreach (Dictionary<string, string> row in rows)
                {
                    foreach (string column in row.Keys.ToList())
                    {
                        double serial;
                        Match date = dateColumns.FirstOrDefault(m => String.Equals(m.Groups["column"].Value, column, StringComparison.OrdinalIgnoreCase));
                        DateTime? value = date == null ? null
                                        : TextDate(row[column]) ?? (Double.TryParse(row[column], NumberStyles.Float, CultureInfo.InvariantCulture, out serial) ? DateTime.FromOADate(serial) : (DateTime?)null);
                        row[column] = value != null ? value.Value.ToString(date.Groups["format"].Value, CultureInfo.InvariantCulture) : (row[column] ?? String.Empty).Trim();
                    }
                }
                return rows;
            }
        }

        /// <summary>
        /// A purchase order for each PO Number (the one stored, else a new one dated at its first line's date),
        /// and a purchase order line for each row; each made is recorded in the history as created by the operator.
        /// The dates are read in the format of the columns that the schema types DateTime, or as a workbook's date cell
        /// is handed over ("s"); without one (the IBM report's schema types its dates Text) they are text, converted as
        /// SQL Server converts it. The line's effective date is its Effective Date, else its Agreement Date.
        /// </summary>
        private static void ImportPurchaseOrderLines(XpoSession session, List<Dictionary<string, string>> rows, string dateFormat, string operatorLogin)
        {
            Func<Dictionary<string, string>, string, DateTime?> date = (row, column) =>
            {
                DateTime value;
                string text;
                return !row.TryGetValue(column, out text) ? null
                     : dateFormat == null ? TextDate(text)
                     : DateTime.TryParseExact(text, new[] { dateFormat, "s" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out value) ? value : (DateTime?)null;
            };
            Func<Dictionary<string, string>, string, string> field = (row, column) =>
            {
                string text;
                return row.TryGetValue(column, out text) && text.Length > 0 ? text : null;
            };
            foreach (var order in rows.GroupBy(r => r["PO Number"]))
            {
                PurchaseOrder purchaseOrder = session.Query<PurchaseOrder>().FirstOrDefault(p => p.PurchaseOrderNo == order.Key);
                if (purchaseOrder == null)
                {
                    purchaseOrder = new PurchaseOrder
                    {
                        PurchaseOrderNo = order.Key,
                        PurchaseOrderDate = date(order.First(), "Date") ?? DateTime.Today,
                        CreationUser = operatorLogin,
                        CreationDate = DateTime.UtcNow
                    };
                    session.Save(purchaseOrder);
                    session.Save(new ComplianceHistory { ObjectType = "PurchaseOrder", ObjectID = purchaseOrder.PurchaseOrderID, Action = "Created", HistoryDate = DateTime.Now, OperatorLogin = operatorLogin });
                }
                int sequenceNumber = session.Query<PurchaseOrderDetail>().Where(d => d.PurchaseOrderID == purchaseOrder.PurchaseOrderID)
                                            .Select(d => d.SequenceNumber).DefaultIfEmpty(0).Max();
                foreach (Dictionary<string, string> row in order)
                {
                    bool maintenance = String.Equals(field(row, "Maintenance"), "Yes", StringComparison.OrdinalIgnoreCase);
                    string lineNumber = field(row, "PO Line Number");
                    string unitPrice = field(row, "Unit Price");
                    string quantityPerUnit = field(row, "Qty Per Unit");
                    var detail = new PurchaseOrderDetail
                    {
                        PurchaseOrderID = purchaseOrder.PurchaseOrderID,
                        SequenceNumber = lineNumber != null ? Int32.Parse(lineNumber, CultureInfo.InvariantCulture) : ++sequenceNumber,
                        PurchaseOrderDetailTypeID = maintenance ? PurchaseOrderDetailType.Maintenance : PurchaseOrderDetailType.Software,
                        PurchaseOrderDetailStatusID = 1,
                        ItemDescription = row["Description"],
                        LicensePartNo = field(row, "SKU"),
                        Quantity = Int32.Parse(row["Qty"], CultureInfo.InvariantCulture),
                        QuantityPerUnit = quantityPerUnit != null ? Int32.Parse(quantityPerUnit, CultureInfo.InvariantCulture) : (int?)null,
                        UnitPrice = unitPrice != null ? Decimal.Parse(unitPrice, CultureInfo.InvariantCulture) : (decimal?)null,
                        MaintenanceOrServiceAgreement = maintenance,
                        InvoiceNo = field(row, "Invoice Number"),
                        InvoiceDateNullable = date(row, "Invoice Date"),
                        EffectiveDateNullable = date(row, "Effective Date") ?? date(row, "Agreement Date"),
                        ExpiryDateNullable = date(row, "Expiry Date"),
                        CreationUser = operatorLogin,
                        CreationDate = DateTime.UtcNow
                    };
                    session.Save(detail);
                    session.Save(new ComplianceHistory { ObjectType = "PurchaseOrderDetail", ObjectID = detail.PurchaseOrderDetailID, Action = "Created", HistoryDate = DateTime.Now, OperatorLogin = operatorLogin });
                }
            }
        }

        /// <summary>
        /// The date that a text value is when SQL Server converts it (month before day, or ISO year-month-day);
        /// null where it is none.
        /// </summary>
        private static DateTime? TextDate(string text)
        {
            DateTime value;
            return DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out value) ? value : (DateTime?)null;
        }

        /// <summary>
        /// A group for each row, under the groups of its Parent Path (names separated by backslashes, below the
        /// tree's root; those missing are made); a group that is there already takes the row's description.
        /// </summary>
        private static void ImportEnterpriseGroups(XpoSession session, List<Dictionary<string, string>> rows, int groupTypeID)
        {
            foreach (Dictionary<string, string> row in rows)
            {
                string parentPath;
                row.TryGetValue("Parent Path", out parentPath);
                GroupEx parent = session.Query<GroupEx>().Single(g => g.GroupTypeID == groupTypeID && g.ParentGroupExID == null);
                foreach (string name in (parentPath ?? String.Empty).Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries).Concat(new[] { row["Name"] }))
                {
                    GroupEx child = session.Query<GroupEx>().FirstOrDefault(g => g.ParentGroupExID == parent.GroupExID && g.GroupCN == name.Trim());
                    parent = child ?? GroupExInsertChild(session, parent.GroupID, name.Trim());
                }
                string description;
                if (row.TryGetValue("Description", out description) && description.Length > 0)
                {
                    parent.Comments = description;
                    session.Save(parent);
                }
            }
        }

        /// <summary>
        /// The user of each row (by domain and name; made where it is not known), with its employee number,
        /// e-mail and the location, cost center and corporate unit groups whose paths the row names.
        /// </summary>
        private static void ImportUserAssignments(XpoSession session, List<Dictionary<string, string>> rows)
        {
            Func<Dictionary<string, string>, string, int, string> group = (row, column, groupTypeID) =>
            {
                string path;
                if (!row.TryGetValue(column, out path) || path.Length == 0)
                {
                    return null;
                }
                GroupEx root = session.Query<GroupEx>().Single(g => g.GroupTypeID == groupTypeID && g.ParentGroupExID == null);
                string fullPath = root.Path + ":" + path.Replace('\\', ':');
                GroupEx found = session.Query<GroupEx>().FirstOrDefault(g => g.GroupTypeID == groupTypeID && String.Equals(g.Path, fullPath, StringComparison.OrdinalIgnoreCase));
                return found == null ? null : found.GroupExID;
            };
            foreach (Dictionary<string, string> row in rows)
            {
                string domain;
                row.TryGetValue("Domain", out domain);
                domain = String.IsNullOrEmpty(domain) ? null : domain;
                string userName = row["User Name"];
                ComplianceUser user = session.Query<ComplianceUser>().FirstOrDefault(u => u.UserName == userName && u.Domain == domain)
                                      ?? new ComplianceUser { UserName = userName, Domain = domain };
                string text;
                user.EmployeeNumber = row.TryGetValue("Employee number", out text) && text.Length > 0 ? text : user.EmployeeNumber;
                user.Email = row.TryGetValue("Email", out text) && text.Length > 0 ? text : user.Email;
                user.LocationIDNullable = group(row, "Location", (int)EGroupType.Location) ?? user.LocationIDNullable;
                user.CostCenterIDNullable = group(row, "Cost Center", (int)EGroupType.CostCenter) ?? user.CostCenterIDNullable;
                user.BusinessUnitIDNullable = group(row, "Corporate Unit", (int)EGroupType.CorporateUnit) ?? user.BusinessUnitIDNullable;
                session.Save(user);
            }
        }
    }
}
