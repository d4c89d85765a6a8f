/*
 * Drives the logic layer's data imports with files built in memory: CSV text from Csv, and small
 * spreadsheet packages from Workbook. LicenseStatement lays out the pivot sheet that the licence
 * statement reader expects. Tests that queue imports call RunQueuedImports to run them on the
 * request's database session, then check the purchases, groups, users, computers or import
 * summaries. The one-off inventory test also registers an upload connection, writes one file per
 * upload type into the connection's folder, and then starts and completes the batch process for
 * that connection. Licence key files and the licence statement pre-processor are read directly.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Database.Impl.API;
using GalveTix.Database.Xpo;
using Galvetix.Compliance.Common.Spreadsheet;
using Ionic.Zip;
using Welrotec.BatchProcessing.Data;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.Computers;
using Welrotec.Web.Data.ViewModels.DataFeeds;
using Welrotec.Web.Data.ViewModels.Users;
using Welrotec.Web.Logic.Example;
using Welrotec.Web.Logic.Services;
using Welrotec.Web.Logic.Services.BatchProcesses;
using Xunit;

namespace Welrotec.Web.Logic.Tests
{
    public class DataImportTests
    {
        /// <summary>
        /// Parent ID given to the location group that the user assignment test creates.
        /// </summary>
        private const int c_LocationsRootID = 1;

        [Fact]
        public void PurchaseOrdersAreImportedFromACsvFile()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var logic = WebHost.Resolve<ILogic>();
                // Dates are day first and the header names key the columns. Two lines share
                // PO-IMPORT-1, so three lines across two orders are expected.
                logic.DataImport.ImportPurchaseOrders(Csv(
                    "PO Number,PO Line Number,Description,Date,Qty,Unit Price,SKU,Maintenance",
                    "PO-IMPORT-1,1,Office Professional,31/01/2026,10,120.50,SKU-OFF-1,No",
                    "PO-IMPORT-1,2,Office Maintenance,31/01/2026,10,20,SKU-OFF-M,Yes",
                    "PO-IMPORT-2,1,Visio Standard,28/02/2026,3,80,SKU-VIS-1,No"), "orders.csv");
                // Runs the queued import so that its lines can be read back.
                RunQueuedImports();

                var lines = logic.Purchases.GetAllPurchases().Where(p => p.PurchaseOrderNo.StartsWith("PO-IMPORT-")).OrderBy(p => p.ItemDescription).ToList();
                Assert.Equal(new[] { "Office Maintenance", "Office Professional", "Visio Standard" }, lines.Select(p => p.ItemDescription));
                Assert.Equal(new[] { 10, 10, 3 }, lines.Select(p => p.Quantity));
                // The day-first CSV date comes back with its day and month in that order.
                Assert.Equal(new DateTime(2026, 2, 28), lines.Single(p => p.PurchaseOrderNo == "PO-IMPORT-2").PurchaseOrderDate);
                var summary = logic.DataInputs.LoadMostRecentPurchaseOrderImportSummary();
                // The summary records the file name and three modified lines, one for each CSV
                // data line.
                Assert.Equal(new object[] { "orders.csv", 3 }, new object[] { summary.FileName, summary.PurchaseOrderModifiedCount });

                // The same orders as a workbook. The header row ends in a DBNull, which gives a
                // styled empty cell in column I. The first two dates are bare serial numbers and
                // the third is a date-styled cell.
                logic.DataImport.ImportPurchaseOrders(Workbook("Purchase Orders", 1,
                    new object[] { "PO Number", "PO Line Number", "Description", "Date", "Qty", "Unit Price", "SKU", "Maintenance", DBNull.Value },
                    new object[] { "PO-XLSX-1", 1, "Office Professional", new DateTime(2026, 1, 31).ToOADate(), 10, 120.5, "SKU-OFF-1", "No" },
                    new object[] { "PO-XLSX-1", 2, "Office Maintenance", new DateTime(2026, 1, 31).ToOADate(), 10, 20, "SKU-OFF-M", "Yes" },
                    new object[] { "PO-XLSX-2", 1, "Visio Standard", new DateTime(2026, 2, 28), 3, 80, "SKU-VIS-1", "No" }), "orders.xlsx");
                RunQueuedImports();
                // Each line is reduced to its PO number without the prefix, plus description, SKU,
                // quantity, type and date, so the CSV and workbook imports can be compared field
                // by field.
                Func<string, string[]> imported = prefix => logic.Purchases.GetAllPurchases().Where(p => p.PurchaseOrderNo.StartsWith(prefix)).OrderBy(p => p.ItemDescription)
                    .Select(p => String.Join(" ", p.PurchaseOrderNo.Substring(prefix.Length), p.ItemDescription, p.SKU, p.Quantity, p.TypeID, p.PurchaseOrderDate)).ToArray();
                Assert.Equal(imported("PO-IMPORT-"), imported("PO-XLSX-"));

                // Extra date columns: null values leave their cells out of the sheet, and the
                // first line's expiry is given as text rather than as a date cell.
                logic.DataImport.ImportPurchaseOrders(Workbook("Purchase Orders", 1,
                    new object[] { "PO Number", "Description", "Date", "Qty", "Invoice Date", "Agreement Date", "Effective Date", "Expiry Date" },
                    new object[] { "PO-DATES-1", "Visio Pro", new DateTime(2026, 4, 7), 3, new DateTime(2026, 4, 8), new DateTime(2026, 4, 9), null, "2027/04/06" },
                    new object[] { "PO-DATES-1", "Visio Pro Maintenance", new DateTime(2026, 4, 7), 3, null, null, new DateTime(2026, 4, 10), null }), "dates.xlsx");
                RunQueuedImports();
                // A missing date formats as an empty string, which gives the double space and the
                // trailing space in the second expected line. That line's AgreementDate holds the
                // Effective Date cell's value, since its Agreement Date cell is missing.
                Assert.Equal(new[] { "2026-04-07 2026-04-08 2026-04-09 2027-04-06", "2026-04-07  2026-04-10 " }, logic.Purchases.GetAllPurchases().Where(p => p.PurchaseOrderNo == "PO-DATES-1")
                    .OrderBy(p => p.ItemDescription).Select(p => logic.Purchases.GetPurchaseForEdit(p.PurchaseOrderDetailID))
                    .Select(e => String.Format("{0:yyyy-MM-dd} {1:yyyy-MM-dd} {2:yyyy-MM-dd} {3:yyyy-MM-dd}", e.PurchaseOrder.PurchaseDate, e.InvoiceDate, e.AgreementDate, e.ExpiryDate)));

                // The format type selects a vendor report layout: title and detail lines, blank
                // ones included, come before the header row, and dates are given either month
                // first or in ISO form.
                logic.DataImport.ImportPurchaseOrders(Csv("Passport Advantage Software Purchase History", "Customer,Example Corp", "Site number,4711", "", "Report date,2026-03-01", "", "",
                    "Sales order date,Part number,Part description,Coverage dates,PID,Quantity,Points,Renewal,Price level,Sales order number",
                    "01/15/2026,D55W8LL,DB2 Enterprise Server Edition PVU License,,5724-E49,100,,N,D,PA-ORDER-1",
                    "01/15/2026,E0256LL,DB2 Enterprise Server Edition PVU Annual SW Subscription,,5724-E49,100,,Y,D,PA-ORDER-1",
                    "2026-02-01,D55W8LL,DB2 Enterprise Server Edition PVU License,,5724-E49,20,,N,D,PA-ORDER-2"), "pa.csv", PurchaseOrderFormatType.IBMPassportAdvantage);
                RunQueuedImports();
                // Both lines of the first order are imported, each with its part number as the
                // SKU.
                Assert.Equal(new[] { "D55W8LL 100", "E0256LL 100" }, logic.Purchases.GetAllPurchases().Where(p => p.PurchaseOrderNo == "PA-ORDER-1").Select(p => p.SKU + " " + p.Quantity).OrderBy(l => l));
                // Month-first and ISO dates in the same file both parse to the expected days.
                Assert.Equal(new[] { "PA-ORDER-1 2026-01-15", "PA-ORDER-1 2026-01-15", "PA-ORDER-2 2026-02-01" }, logic.Purchases.GetAllPurchases().Where(p => p.PurchaseOrderNo.StartsWith("PA-ORDER-"))
                    .Select(p => String.Format("{0} {1:yyyy-MM-dd}", p.PurchaseOrderNo, p.PurchaseOrderDate)).OrderBy(l => l));

                // The same layout as a workbook, with one date as a date cell and the other as
                // month-first text.
                logic.DataImport.ImportPurchaseOrders(Workbook("IBMPurchase Orders", 1,
                    new object[] { "Sales order date", "Part number", "Part description", "Quantity", "Sales order number" },
                    new object[] { new DateTime(2026, 3, 9), "D55W8LL", "DB2 Enterprise Server Edition PVU License", 10, "PA-XLSX-1" },
                    new object[] { "03/10/2026", "D55W8LL", "DB2 Enterprise Server Edition PVU License", 5, "PA-XLSX-2" }), "pa.xlsx", PurchaseOrderFormatType.IBMPassportAdvantage);
                RunQueuedImports();
                Assert.Equal(new[] { "PA-XLSX-1 2026-03-09", "PA-XLSX-2 2026-03-10" }, logic.Purchases.GetAllPurchases().Where(p => p.PurchaseOrderNo.StartsWith("PA-XLSX-"))
                    .Select(p => String.Format("{0} {1:yyyy-MM-dd}", p.PurchaseOrderNo, p.PurchaseOrderDate)).OrderBy(l => l));
            }
        }

        [Fact]
        public void EnterpriseGroupsAreImportedUnderTheirParentPaths()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var logic = WebHost.Resolve<ILogic>();
                // The first row has an empty parent path, and the second names the first one's
                // name as its parent path.
                logic.DataImport.ImportEnterpriseGroups(Csv(
                    "Name,Parent Path,Description",
                    "Import Europe,,The European offices",
                    "Import Paris,Import Europe,Head office"), "groups.csv", (int)EGroupType.Location);
                RunQueuedImports();

                var groups = logic.EnterpriseGroups.GetAllGroups((int)EGroupType.Location).ToList();
                var europe = groups.Single(g => g.TreeName == "Import Europe");
                var paris = groups.Single(g => g.TreeName == "Import Paris");
                // A parent path resolves to the GroupID of the group with that tree name.
                Assert.Equal(europe.GroupID, paris.ParentGroupID);
                Assert.Equal("Head office", paris.Description);
                Assert.Equal("groups.csv", logic.DataInputs.LoadMostRecentEnterpriseGroupImportSummary().FileName);
            }
        }

        [Fact]
        public void UserAssignmentsAreImportedToTheirLocations()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var logic = WebHost.Resolve<ILogic>();
                // The location is created first so that the Location column can name it; its
                // TreeKey, read after AddGroup, is the location ID expected on each user.
                var leeds = new GroupTreeEditModel { ParentGroupID = c_LocationsRootID, TreeName = "Assignment Leeds" };
                logic.EnterpriseGroups.AddGroup(leeds);
                logic.DataImport.ImportUserAssignment(Csv(
                    "User Name,Employee number,Email,Domain,Location",
                    "assign.one,E100,one@example.com,CORP,Assignment Leeds",
                    "assign.two,E200,two@example.com,CORP,Assignment Leeds"), "users.csv");
                RunQueuedImports();

                // Users are read straight from the XPO session to check the stored ComplianceUser
                // rows.
                var users = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession().Query<ComplianceUser>()
                                   .Where(u => u.UserName.StartsWith("assign.")).OrderBy(u => u.UserName).ToList();
                Assert.Equal(new[] { "E100", "E200" }, users.Select(u => u.EmployeeNumber));
                Assert.All(users, u => Assert.Equal(leeds.TreeKey, u.LocationIDNullable));
                Assert.Equal("users.csv", logic.DataInputs.LoadMostRecentUserAssignmentImportSummary().FileName);
            }
        }

        [Fact]
        public void AMicrosoftLicenseStatementMakesBaselinePurchases()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var logic = WebHost.Resolve<ILogic>();
                // Rows follow the LicenseStatement headers: effective, upgrade,
                // upgrade-with-maintenance and active SA quantities, then the country. The France
                // row's 9 is not among the purchases created.
                BaselineImportResult result = logic.DataImport.ImportMicrosoftLicenseStatement(LicenseStatement(new DateTime(2025, 6, 30),
                    new object[] { "Applications", "Office Professional Plus", "2019", 20, 5, 0, 15, "All Countries" },
                    new object[] { "Servers", "SQL Server Standard", "2017", 4, 0, 0, 0, "All Countries" },
                    new object[] { "Servers", "SQL Server Standard", "2017", 9, 0, 0, 0, "France" }), "statement.xlsx", true);

                Assert.True(result.BaselineDataParsedSuccessfully);
                Assert.True(result.BaselinePurchasesCreatedSuccessfully);
                Assert.True(result.BaselinePurchasesProcessedSuccessfully);
                // Two baseline purchases fit the effective quantities 20 and 4, one upgrade fits 5
                // and one maintenance fits 15, which matches the quantities asserted below.
                Assert.StartsWith("4 purchases were created: 2 software baseline, 1 software maintenance and 1 software upgrade", result.BaselineResultMessage);
                // The order number is MLS followed by the baseline date in year-month-day form.
                var lines = logic.Purchases.GetAllPurchases().Where(p => p.PurchaseOrderNo == "MLS 2025-06-30").ToList();
                Assert.Equal(new[] { 4, 5, 15, 20 }, lines.Select(p => p.Quantity).OrderBy(q => q));
                // The uploaded statement is stored under its file name as a document on the
                // purchase order that was created.
                var document = WebHost.Resolve<IComplianceDatabaseLayer>().Document.GetAll().Single(d => d.PurchaseOrderID == lines[0].PurchaseOrderID);
                Assert.Equal("statement.xlsx", document.DocumentName);
            }
        }

        [Fact]
        public void AOneOffInventoryUploadIsImportedFromItsFilesIntoTheComputers()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var dataImport = WebHost.Resolve<ILogic>().DataImport;
                // The access evidence row below names this user by account name, and the result is
                // expected under the user's full name.
                UserEditModel kim = WebHost.Resolve<ILogic>().Users.GetEmptyUserForEdit();
                kim.FullName = "Jobua Kim";
                kim.AccountName = "jobua.kim";
                WebHost.Resolve<ILogic>().Users.SaveUser(kim);
                // The database computer and its instance are saved directly through XPO so that
                // the Oracle row can match them. Save fills in ComplianceComputerID before the
                // instance uses it.
                XpoSession session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
                var database = new ComplianceComputer { ComputerName = "JOB-DB1", DomainName = "CORP" };
                session.Save(database);
                var instance = new Instance { InstanceName = "JOBORCL", ComplianceComputerID = database.ComplianceComputerID, IsLicensable = true };
                session.Save(instance);
                // SaveUploadConnection registers the connection. Every file below is tied to it by
                // ConnectionExID, and the file extension follows SpreadsheetType.
                var model = new InventoryOneOffImportModel { ConnectionExID = Guid.NewGuid(), ConnectionName = "Audit upload", SpreadsheetType = SpreadsheetFileFormat.CSV };
                Assert.True(dataImport.SaveUploadConnection(model));
                string extension = dataImport.GetFileExtensionFromType(model);
                // The Computer file lists every machine that the later files name, including the
                // host and the database computer.
                dataImport.ImportInventoryOneOff(Csv("Computer Name,Domain", "PC-1,CORP", "PC-2,CORP", "HOST-1,CORP", "JOB-DB1,CORP"), extension, model.ConnectionExID, InventoryOneOffUploadType.Computer);
                dataImport.ImportInventoryOneOff(Csv("Computer Name,Domain,Display Name,Publisher", "PC-1,CORP,Audit Visio,Microsoft"), extension, model.ConnectionExID, InventoryOneOffUploadType.InstallerEvidence);
                dataImport.ImportInventoryOneOff(Csv("Computer Name,Domain,Remote Computer Name,User Name,Display Name", "PC-2,CORP,PC-1,ann,Audit Project"), extension, model.ConnectionExID, InventoryOneOffUploadType.RemoteAccessInstaller);
                dataImport.ImportInventoryOneOff(Csv("Computer Name,Domain,Remote Computer Name,User Name,File Name", "PC-2,CORP,PC-1,ann,audit.exe"), extension, model.ConnectionExID, InventoryOneOffUploadType.RemoteAccessFile);
                dataImport.ImportInventoryOneOff(Csv("Computer Name,Domain,WMI Class,Property Name,Property Value", "PC-2,CORP,Win32_Product,Name,Audit Agent"), extension, model.ConnectionExID, InventoryOneOffUploadType.WmiEvidence);
                dataImport.ImportInventoryOneOff(Csv("Computer Name,Domain,User Name,Application Name", "PC-1,CORP,jobua.kim,Audit Citrix"), extension, model.ConnectionExID, InventoryOneOffUploadType.AccessEvidence);
                // The Oracle user dates come as ISO text and as month-first text.
                dataImport.ImportInventoryOneOff(Csv("Computer Name,Domain,Instance Name,Database User Name,Account Status,Created Date,Last Login Date", "JOB-DB1,CORP,JOBORCL,JOB_SCOTT,OPEN,2025-03-01,11/30/2026"),
                    extension, model.ConnectionExID, InventoryOneOffUploadType.Oracle);
                dataImport.ImportInventoryOneOff(Csv("Cluster Name,Cluster Type,Host Computer Name,Domain", "Audit Cluster,VMware Cluster,HOST-1,CORP"), extension, model.ConnectionExID, InventoryOneOffUploadType.Cluster);
                dataImport.ImportInventoryOneOff(Csv("Pool Name,Host Computer Name,Virtual Machine Name,Domain", "Audit Pool,HOST-1,PC-2,CORP"), extension, model.ConnectionExID, InventoryOneOffUploadType.VMPool);
                // Each call above adds one file to the connection folder, named after its upload
                // type as asserted below. The batch process started here is run by
                // RunQueuedImports, and ActivityCompletedInventoryOneOffFiles is called after
                // that.
                dataImport.StartOneOffInventoryBatchProcess(model.ConnectionExID, model.ConnectionName);
                RunQueuedImports();
                dataImport.ActivityCompletedInventoryOneOffFiles(model.ConnectionName, model.ConnectionExID);

                var connection = WebHost.Resolve<IComplianceDatabaseLayer>().ComplianceConnection.GetAllByConnectionTypeID((int)ConnectionType.CustomerDataSchedule)
                                        .Single(c => c.ConnectionExID == model.ConnectionExID);
                // The stored connection name has the Guid appended to the given name, while the
                // computers keep the given name alone as their InventorySource.
                Assert.Equal("Audit upload_" + model.ConnectionExID, connection.ConnectionName);
                // The Oracle upload type is written as OracleDatabaseUser; every other file takes
                // its upload type's name.
                Assert.Equal("AccessEvidence Cluster Computer InstallerEvidence OracleDatabaseUser RemoteAccessFile RemoteAccessInstaller VMPool WmiEvidence", String.Join(" ", Directory.GetFiles(model.ConnectionFolder).Select(Path.GetFileNameWithoutExtension).OrderBy(f => f)));
                Assert.Contains(model.ConnectionFolder, connection.ConnectionString);
                var computers = WebHost.Resolve<ILogic>().Computers;
                Assert.Equal(new[] { "HOST-1", "JOB-DB1", "PC-1", "PC-2" }, computers.GetAllComputers().Where(c => c.InventorySource == "Audit upload").Select(c => c.ComputerName).OrderBy(n => n));
                var evidence = WebHost.Resolve<ILogic>().InstallerEvidence;
                // Maps an evidence name to the comma-joined names of the computers it was found
                // on.
                Func<string, string> installedOn = name => String.Join(",", evidence.GetComputers(evidence.GetDiscoveredInstallerEvidence().Single(e => e.Name == name).InstallerEvidenceId).Select(c => c.ComputerName));
                Assert.Equal("PC-1", installedOn("Audit Visio"));
                Assert.Equal("PC-2", installedOn("Audit Project"));
                int pc2 = computers.GetAllComputers().Single(c => c.ComputerName == "PC-2" && c.InventorySource == "Audit upload").ComplianceComputerID;
                // PC-2 is in the Computer Name column of the remote access rows, so their file and
                // installer evidence land on PC-2 rather than on the remote computer, PC-1.
                Assert.Equal(new[] { "audit.exe" }, computers.GetFileEvidence(pc2, new ListChanges<int, ComputerFileEvidenceChangesModel>()).Select(e => e.FileName));
                Assert.Equal(new[] { "Audit Agent" }, computers.GetWMIEvidence(pc2, new ListChanges<int, ComputerWMIEvidenceChangesModel>()).Select(e => e.DisplayName));
                // Rows of the virtual computer tree have string IDs and ParentIDs. The pool row is
                // PC-2's parent, and the pool's ID begins with the cluster row's ID followed by
                // "_HO".
                var tree = WebHost.Resolve<ILogic>().Cluster.GetAllVirtualComputers(true, true, true).ToList();
                Func<string, string> rowOf = name => tree.First(r => r.Name == name).ID;
                Assert.Equal(rowOf("Audit Pool"), tree.Single(r => r.Name == "PC-2").ParentID);
                Assert.StartsWith(rowOf("Audit Cluster") + "_HO", rowOf("Audit Pool"));
                var access = WebHost.Resolve<ILogic>().AccessEvidence;
                // The access row's account name resolves to the full name of the user created
                // above.
                Assert.Equal(new[] { "PC-1 Jobua Kim" }, access.GetComputers(access.GetAllAccessEvidence().Single(e => e.Name == "Audit Citrix").AccessEvidenceId).Select(c => c.ComputerName + " " + c.UserName));
                var oracle = WebHost.Resolve<ILogic>().OracleInstance;
                Assert.Equal(new[] { "JOB_SCOTT" }, oracle.GetOracleInstanceUsers(instance.InstanceID, null).Select(u => u.Name));
                Assert.Contains(oracle.GetOracleUsers(), u => u.Name == "JOB_SCOTT" && u.Instances == 1);
                InstanceUser scott = session.Query<InstanceUser>().Single(u => u.InstanceID == instance.InstanceID);
                // The imported user is not marked as manual, and the month-first last-login text
                // is read as month then day.
                Assert.Equal("OPEN False 2025-03-01 2026-11-30", String.Format("{0} {1} {2:yyyy-MM-dd} {3:yyyy-MM-dd}", scott.AccountStatusNullable, scott.IsManualUser, scott.CreationDateNullable, scott.LastLogonDateNullable));

                // A second connection in the workbook format, whose sheets are named after the
                // upload type file names.
                var workbook = new InventoryOneOffImportModel { ConnectionExID = Guid.NewGuid(), ConnectionName = "Audit workbook", SpreadsheetType = SpreadsheetFileFormat.XLSX };
                Assert.True(dataImport.SaveUploadConnection(workbook));
                extension = dataImport.GetFileExtensionFromType(workbook);
                dataImport.ImportInventoryOneOff(Workbook("Computer", 1, new object[] { "Computer Name", "Domain" }, new object[] { "JOB-DB1", "CORP" }), extension, workbook.ConnectionExID, InventoryOneOffUploadType.Computer);
                dataImport.ImportInventoryOneOff(Workbook("OracleDatabaseUser", 1, new object[] { "Computer Name", "Domain", "Instance Name", "Database User Name", "Account Status", "Created Date", "Last Login Date" },
                    new object[] { "JOB-DB1", "CORP", "JOBORCL", "JOB_ADAMS", "OPEN", new DateTime(2025, 2, 3), new DateTime(2026, 4, 5) }), extension, workbook.ConnectionExID, InventoryOneOffUploadType.Oracle);
                dataImport.StartOneOffInventoryBatchProcess(workbook.ConnectionExID, workbook.ConnectionName);
                RunQueuedImports();
                // The instance now has a second user, found by excluding the first user's
                // LicenseUserID; its dates came from date cells.
                InstanceUser adams = session.Query<InstanceUser>().Single(u => u.InstanceID == instance.InstanceID && u.LicenseUserID != scott.LicenseUserID);
                Assert.Equal("OPEN 2025-02-03 2026-04-05", String.Format("{0} {1:yyyy-MM-dd} {2:yyyy-MM-dd}", adams.AccountStatusNullable, adams.CreationDateNullable, adams.LastLogonDateNullable));
            }
        }

        [Fact]
        public void ATestImportRunsAndReportsAndTheTemplatesAreCopied()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var dataImport = WebHost.Resolve<ILogic>().DataImport;
                Guid messageID = dataImport.TestEnterpriseGroupsImport();
                // The status is -1 before the queued test task has run.
                Assert.Equal(-1, dataImport.GetTestImportTaskStatus(messageID));
                RunQueuedImports();

                Assert.Equal((int)BatchProcessStatus.Completed, dataImport.GetTestImportTaskStatus(messageID));
                Assert.True(dataImport.GetTestImportTaskResult(messageID).Success);
                Guid templatesID = Guid.NewGuid();
                // Templates are written to the working directory created for this Guid, once for
                // each format.
                string directory = dataImport.CreateWorkingDirectory(templatesID);
                dataImport.CopyEmptyTemplateToDisk(templatesID, "csv");
                // There are eleven template files per format, and the installer evidence one
                // starts with the same columns as the upload above.
                Assert.Equal(11, Directory.GetFiles(directory, "*.csv").Length);
                Assert.StartsWith("Computer Name,Domain,Display Name", File.ReadAllLines(Path.Combine(directory, "InstallerEvidence.csv"))[0]);
                dataImport.CopyEmptyTemplateToDisk(templatesID, "xlsx");
                Assert.Equal(11, Directory.GetFiles(directory, "*.xlsx").Length);
                using (var template = new SpreadsheetReader(Path.Combine(directory, "InstallerEvidence.xlsx")))
                {
                    // The workbook template's sheet is named after its file, and its C1 header
                    // matches the CSV template's third column.
                    Assert.Equal("Display Name", template.FindCellValueByReference("InstallerEvidence", "C1"));
                }
            }
        }

        [Fact]
        public void LicenseKeyFilesAreReadIntoImportRecords()
        {
            using (WebHost.BeginRequest("admin"))
            {
                // ImportHelper parses the file and returns its records in the same call, with
                // nothing queued to run.
                ImportRecordCollection records = new ImportHelper(ImportTypeEnum.ImportType.LicenseKey)
                    .RunImport(Csv("LicenseKeyValue,Comments", "AAAA-1111,first", "BBBB-2222,second"), "keys.csv");

                // Records are named Record 1, Record 2 and so on in file order, and each column
                // becomes a property keyed by its header.
                Assert.Equal(new[] { "Record 1", "Record 2" }, records.Select(r => r.Name));
                Assert.Equal(new[] { "AAAA-1111", "BBBB-2222" }, records.Select(r => r.Properties["LicenseKeyValue"].Value));
            }
        }

        [Fact]
        public void TheLicenseStatementsAllCountriesRowsArePivotedWithTheirBaselineDate()
        {
            // No web request is opened here. The pre-processor reads from a file path, so the
            // statement is first written to a temporary file.
            string path = Path.GetTempFileName();
            using (var statement = LicenseStatement(new DateTime(2025, 12, 31),
                new object[] { "Applications", "Project Professional", "2021", 7, 0, 0, 7, "All Countries" },
                new object[] { "Applications", "Project Professional", "2021", 2, 0, 0, 0, "Germany" }))
            {
                File.WriteAllBytes(path, statement.ToArray());
            }

            var result = new MicrosoftLicenseStatementPreProcessor().ImportMLS(path);

            Assert.True(result.Success);
            XElement data = XElement.Parse((string)result.Data);
            // The baseline date comes from the serial in K3 and is written in year/month/day form.
            // Only the All Countries quantity of 7 appears, not the Germany row's 2.
            Assert.Equal("2025/12/31", (string)data.Attribute("BaselineDate"));
            Assert.Equal(new[] { "7" }, data.Descendants("LicenseEffectiveQuantity").Select(e => e.Value));
        }

        [Fact]
        public void ARowWithAnEmptyRequiredFieldIsRejectedWithItsReasonWhileTheOtherRowsImport()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var logic = WebHost.Resolve<ILogic>();
                // Runs anything already queued, so that the most recent completed execution read
                // below is expected to be this file's.
                RunQueuedImports();
                // The second data line has an empty Qty.
                logic.DataImport.ImportPurchaseOrders(Csv(
                    "PO Number,Description,Date,Qty",
                    "PO-REJECT-1,Project Standard,15/03/2026,2",
                    "PO-REJECT-1,Project Server,15/03/2026,",
                    "PO-REJECT-2,Project Online,15/03/2026,5"), "rejects.csv");
                RunQueuedImports();

                var execution = WebHost.Resolve<IBatchProcessService>().GetMostRecentCompletedBatchProcessExecution((int)BatchProcessExecutionType.PurchaseOrderLineImport);
                // The output holds a summary count line, then one reason per rejected row. Row
                // numbers count the header as row 1, so the empty Qty line is row 3.
                Assert.Equal(new[] { "2 rows imported, 1 rows rejected.", "Row 3 rejected: the required field 'Qty' is empty." }, execution.Output.Split(new[] { Environment.NewLine }, StringSplitOptions.None));
                // Only the two complete lines are stored; the rejected one does not stop the
                // others.
                Assert.Equal(new[] { "Project Online", "Project Standard" }, logic.Purchases.GetAllPurchases().Where(p => p.PurchaseOrderNo.StartsWith("PO-REJECT-")).Select(p => p.ItemDescription).OrderBy(d => d));
            }
        }

        [Fact]
        public void AQuotedFieldWithACommaIsReadAsOneField()
        {
            using (WebHost.BeginRequest("admin"))
            {
                // The quoted Comments field contains a comma and is expected to stay a single
                // field.
                ImportRecordCollection records = new ImportHelper(ImportTypeEnum.ImportType.LicenseKey)
                    .RunImport(Csv("LicenseKeyValue,Comments", "CCCC-3333,\"Site A, Site B\"", "DDDD-4444,plain"), "quoted.csv");

                Assert.Equal(new[] { "Site A, Site B", "plain" }, records.Select(r => r.Properties["Comments"].Value));
            }
        }

        private static MemoryStream Csv(params string[] lines)
        {
            // Lines are joined with CRLF and end with one, then encoded as UTF-8 with no byte
            // order mark, since GetBytes writes none. The stream wraps the byte array, so it
            // starts at position 0.
            return new MemoryStream(Encoding.UTF8.GetBytes(String.Join("\r\n", lines) + "\r\n"));
        }

        /// <summary>
        /// Runs the imports queued so far, as the batch process engine would.
        /// </summary>
        private static void RunQueuedImports()
        {
            ComplianceDatabase.RunQueuedBusinessImports(WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession());
        }

        /// <summary>
        /// A Microsoft License Statement workbook: its "Pivot Data" sheet with the baseline date (a date serial, as
        /// Excel keeps it) in K3 and the licence rows below the headers of row 10.
        /// </summary>
        private static MemoryStream LicenseStatement(DateTime baselineDate, params object[][] rows)
        {
            // The headers in the column order that the statement rows use: product pool, family,
            // version, four quantities, then the country.
            object[] headers = { "Product Pool", "License Product Family", "License Version", "Effective License Quantity", "Upgrade License Quantity", "Upgrade License Quantity (w/ Maintenance)", "Active SA Quantity", "Country of Usage" };
            // Eleven slots so that index 10 falls in column K; with the first row at 3, the serial
            // lands in K3.
            object[] date = new object[11];
            date[10] = baselineDate.ToOADate();
            // Row layout: the date row is row 3, six empty rows fill rows 4 to 9, the headers are
            // row 10, and the licence rows start at row 11.
            return Workbook("Pivot Data", 3, new[] { date }.Concat(Enumerable.Repeat(new object[0], 6)).Concat(new[] { headers }).Concat(rows).ToArray());
        }

        /// <summary>
        /// An Excel workbook of one sheet whose rows, from the first row given, hold the values given (a string as
        /// text, a number as a number, a date as its serial in Excel's date style; null leaves the cell out, DBNull
        /// gives a styled cell with no value).
        /// </summary>
        private static MemoryStream Workbook(string sheetName, int firstRow, params object[][] rows)
        {
            XNamespace main = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
            XNamespace relationships = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
            XNamespace packageRelationships = "http://schemas.openxmlformats.org/package/2006/relationships";
            // Builds one cell. Strings are written inline, a DateTime becomes its serial with
            // style 1, a DBNull becomes a styled cell with no value, and anything else becomes a
            // number value in invariant-culture text.
            Func<int, object, int, XElement> cell = (column, value, row) =>
            {
                // Each column maps to one letter, so column 2 in row 10 gives C10 and only columns
                // A to Z can be addressed.
                string reference = (char)('A' + column) + row.ToString(CultureInfo.InvariantCulture);
                return value is string
                    ? new XElement(main + "c", new XAttribute("r", reference), new XAttribute("t", "inlineStr"), new XElement(main + "is", new XElement(main + "t", value)))
                    : value is DateTime ? new XElement(main + "c", new XAttribute("r", reference), new XAttribute("s", 1), new XElement(main + "v", ((DateTime)value).ToOADate()))
                    : value is DBNull ? new XElement(main + "c", new XAttribute("r", reference), new XAttribute("s", 1))
                    : new XElement(main + "c", new XAttribute("r", reference), new XElement(main + "v", Convert.ToString(value, CultureInfo.InvariantCulture)));
            };
            // Input row n gets row number firstRow + n. A null value adds no cell, but the column
            // index still counts, so later cells keep their letters.
            var sheetRows = rows.Select((r, n) => new XElement(main + "row", new XAttribute("r", firstRow + n), r.Select((v, i) => v == null ? null : cell(i, v, firstRow + n))));
            // The package parts used here: content types, a workbook with one sheet, its
            // relationship to the sheet part, a style sheet and the sheet data. Style 1 refers to
            // the second cellXfs entry, whose numFmtId 14 is the built-in date format of the OOXML
            // standard.
            var parts = new[]
            {
                Tuple.Create("[Content_Types].xml", new XElement(XNamespace.Get("http://schemas.openxmlformats.org/package/2006/content-types") + "Types")),
                Tuple.Create("xl/workbook.xml", new XElement(main + "workbook", new XAttribute(XNamespace.Xmlns + "r", relationships),
                    new XElement(main + "sheets", new XElement(main + "sheet", new XAttribute("name", sheetName), new XAttribute("sheetId", 1), new XAttribute(relationships + "id", "rId1"))))),
                Tuple.Create("xl/_rels/workbook.xml.rels", new XElement(packageRelationships + "Relationships",
                    new XElement(packageRelationships + "Relationship", new XAttribute("Id", "rId1"), new XAttribute("Target", "worksheets/sheet1.xml"),
                        new XAttribute("Type", "http://schemas.openxmlformats.org/officeDocument/2006/relationships/worksheet")))),
                Tuple.Create("xl/styles.xml", new XElement(main + "styleSheet", new XElement(main + "cellXfs", new XElement(main + "xf", new XAttribute("numFmtId", 0)), new XElement(main + "xf", new XAttribute("numFmtId", 14))))),
                Tuple.Create("xl/worksheets/sheet1.xml", new XElement(main + "worksheet", new XElement(main + "sheetData", sheetRows)))
            };
            var workbook = new MemoryStream();
            using (var zip = new ZipFile())
            {
                foreach (var part in parts)
                {
                    // Each part is written as its XML text into a zip entry at that path.
                    zip.AddEntry(part.Item1, part.Item2.ToString());
                }
                // Ionic.Zip writes the whole package into the memory stream.
                zip.Save(workbook);
            }
            // Rewinds the stream so that readers start at the beginning of the package.
            workbook.Position = 0;
            return workbook;
        }
    }
}
