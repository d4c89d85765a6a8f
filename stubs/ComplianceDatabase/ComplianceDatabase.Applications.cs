// Stand-in for the product's SQL Server compliance database (part of the database stand-in in
// stubs/ComplianceDatabase): the views and table functions that the application lists and searches read,
// each computing its answer from the stored rows.
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Data.Filtering;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.Reports;

namespace GalveTix.Compliance.Database.Impl.API
{
    public static partial class ComplianceDatabase
    {
        private static void RegisterApplications()
        {
            XpoSession.RegisterView(session => ApplicationRows(session).Select(a => new ApplicationsListModel
            {
                SoftwareTitleID = a.Title.SoftwareTitleID,
                Name = a.Title.SoftwareTitleName,
                FullName = a.Title.FullName,
                Publisher = a.Publisher,
                Product = a.Product,
                Version = a.Version,
                Edition = a.Edition,
                Status = a.Title.OperatorManageStateID,
                HasInstalls = a.Installed > 0,
                Installed = a.Installed,
                Licensed = a.Licensed,
                CustomSource = !a.Title.UpdatedByARL ? CustomSource.Local : a.Title.Extended ? CustomSource.WelrotecExtended : CustomSource.Welrotec
            }));

            // The argument says whether the end-of-support-life data may be shown; where it may not, the column is empty.
            XpoSession.RegisterTableFunction("dbo.Grid_InstalledApplicationsListModel", (session, args) => ApplicationRows(session).Select(a => new InstalledApplicationsListModel
            {
                SoftwareTitleID = a.Title.SoftwareTitleID,
                FullName = a.Title.FullName,
                Publisher = a.Publisher,
                Status = a.Title.OperatorManageStateID,
                HasInstalls = a.Installed > 0,
                Installed = a.Installed,
                EndOfLifeDate = !Convert.ToBoolean(args[0]) ? null : a.Title.HasCustomEndOfSupportLife ? a.Title.CustomEndOfSupportLifeDate : a.Title.EndOfLifeDate
            }));

            XpoSession.RegisterView(session => ApplicationRows(session).Where(a => a.Installed > 0).Select(a => new InstalledApplicationsByPublisher
            {
                SoftwareTitleID = a.Title.SoftwareTitleID,
                SoftwareTitlePublisherID = a.PublisherID,
                Publisher = a.Publisher,
                FullName = a.Title.FullName,
                Installed = a.Installed
            }));

            // The applications that a licence of a client access licence (CAL) type covers, once for each such licence.
            XpoSession.RegisterView(session =>
            {
                var calTypes = new HashSet<int>(session.Query<SoftwareLicenseType>().ToList()
                    .Where(t => (t.TypeResourceName ?? String.Empty).EndsWith("CAL", StringComparison.Ordinal)).Select(t => t.SoftwareLicenseTypeID));
                Dictionary<int, SoftwareLicense> calLicenses = session.Query<SoftwareLicense>().ToList().Where(l => calTypes.Contains(l.LicenseTypeID)).ToDictionary(l => l.SoftwareLicenseID);
                Dictionary<int, ApplicationRow> titles = ApplicationRows(session).ToDictionary(a => a.Title.SoftwareTitleID);
                return session.Query<SoftwareTitleLicense>().ToList()
                    .Where(l => calLicenses.ContainsKey(l.SoftwareLicenseID) && titles.ContainsKey(l.SoftwareTitleID))
                    .Select(l => new CALApplicationsListModel
                    {
                        SoftwareTitleID = l.SoftwareTitleID,
                        FullName = titles[l.SoftwareTitleID].Title.FullName,
                        Publisher = titles[l.SoftwareTitleID].Publisher,
                        SoftwareLicenseID = l.SoftwareLicenseID,
                        LicenseName = calLicenses[l.SoftwareLicenseID].Name
                    });
            });

            // A suite is the parent of a suite link, a suite member its child.
            XpoSession.RegisterView(session =>
            {
                List<SoftwareTitleHierarchy> links = session.Query<SoftwareTitleHierarchy>().ToList();
                var suites = new HashSet<int>(links.Select(h => h.ParentSoftwareTitleID));
                var members = new HashSet<int>(links.Select(h => h.ChildSoftwareTitleID));
                return ApplicationRows(session).Select(a => new SuiteSearchModel
                {
                    ApplicationId = a.Title.SoftwareTitleID,
                    FullName = a.Title.FullName,
                    Publisher = a.Publisher,
                    Suite = suites.Contains(a.Title.SoftwareTitleID),
                    SuiteMember = members.Contains(a.Title.SoftwareTitleID)
                });
            });

            // The applications that an application removes, and those that remove it.
            XpoSession.RegisterProcedure("dbo.SoftwareTitleRemovesInfoGetManyBySoftwareTitleID",
                (session, args) => RemovalsOf(session, args[0], r => r.SoftwareTitleID, r => r.RemovedSoftwareTitleID));
            XpoSession.RegisterProcedure("dbo.SoftwareTitleRemovedByInfoGetManyBySoftwareTitleID",
                (session, args) => RemovalsOf(session, args[0], r => r.RemovedSoftwareTitleID, r => r.SoftwareTitleID));
        }

        /// <summary>
        /// The applications on the other side of the removals whose one side is the application (an <see cref="OperandValue"/>), by name.
        /// </summary>
        private static List<IDictionary<string, object>> RemovalsOf(XpoSession session, object application, Func<SoftwareTitleRemoves, int> side, Func<SoftwareTitleRemoves, int> other)
        {
            int id = Convert.ToInt32(((OperandValue)application).Value);
            Dictionary<int, string> names = session.Query<SoftwareTitle>().ToDictionary(t => t.SoftwareTitleID, t => t.FullName);
            return session.Query<SoftwareTitleRemoves>().ToList().Where(r => side(r) == id).Select(other).Where(names.ContainsKey).OrderBy(t => names[t])
                .Select(t => (IDictionary<string, object>)new Dictionary<string, object> { { "SoftwareTitleID", t }, { "FullName", names[t] } }).ToList();
        }

        /// <summary>
        /// The applications with the names of their publisher, product, version and edition, how many computers they
        /// are installed on and whether a licence covers them.
        /// </summary>
        private static List<ApplicationRow> ApplicationRows(XpoSession session)
        {
            Dictionary<int, SoftwareTitleProduct> products = session.Query<SoftwareTitleProduct>().ToDictionary(p => p.SoftwareTitleProductID);
            Dictionary<int, string> publishers = session.Query<SoftwareTitlePublisher>().ToDictionary(p => p.SoftwareTitlePublisherID, p => p.PublisherName);
            Dictionary<int, string> versions = session.Query<SoftwareTitleVersion>().ToDictionary(v => v.SoftwareTitleVersionID, v => v.VersionName);
            Dictionary<int, string> editions = session.Query<SoftwareTitleEdition>().ToDictionary(e => e.SoftwareTitleEditionID, e => e.EditionName);
            Dictionary<int, int> installed = session.Query<InstalledSoftware>().ToList().GroupBy(i => i.SoftwareTitleID)
                .ToDictionary(g => g.Key, g => g.Select(i => i.ComplianceComputerID).Distinct().Count());
            var licensed = new HashSet<int>(session.Query<SoftwareTitleLicense>().Select(l => l.SoftwareTitleID));
            return session.Query<SoftwareTitle>().ToList().Select(t =>
            {
                SoftwareTitleProduct product;
                string publisher;
                string version;
                string edition;
                int count;
                products.TryGetValue(t.SoftwareTitleProductID, out product);
                int publisherID = product == null ? 0 : product.SoftwareTitlePublisherID;
                publishers.TryGetValue(publisherID, out publisher);
                versions.TryGetValue(t.SoftwareTitleVersionIDNullable.GetValueOrDefault(), out version);
                editions.TryGetValue(t.SoftwareTitleEditionIDNullable.GetValueOrDefault(), out edition);
                installed.TryGetValue(t.SoftwareTitleID, out count);
                return new ApplicationRow
                {
                    Title = t,
                    PublisherID = publisherID,
                    Publisher = publisher,
                    Product = product == null ? null : product.ProductName,
                    Version = version,
                    Edition = edition,
                    Installed = count,
                    Licensed = licensed.Contains(t.SoftwareTitleID)
                };
            }).ToList();
        }

        /// <summary>
        /// An application joined to the rows that the application lists show beside it.
        /// </summary>
        private sealed class ApplicationRow
        {
            public SoftwareTitle Title { get; set; }

            public int PublisherID { get; set; }

            public string Publisher { get; set; }

            public string Product { get; set; }

            public string Version { get; set; }

            public string Edition { get; set; }

            public int Installed { get; set; }

            public bool Licensed { get; set; }
        }
    }
}
