// Stand-in for the product's SQL Server compliance database (part of the database stand-in in
// stubs/ComplianceDatabase): the views, table functions and stored procedures that list and search
// licences, summarise their compliance and list their expiry.
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpo.DB;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.Purchases;
using Welrotec.Web.Data.ViewModels.Reports;

namespace GalveTix.Compliance.Database.Impl.API
{
    public static partial class ComplianceDatabase
    {
        private static void RegisterLicenseLists()
        {
            XpoSession.RegisterView(session => LicenseRows(session, LicenseCompliance(session)));
            XpoSession.RegisterView(session => LicenseCompliance(session).Select(c => new LicenseSearchModel
            {
                SoftwareLicenseID = c.License.SoftwareLicenseID,
                Type = c.License.LicenseTypeID,
                Name = c.License.Name,
                Publisher = c.Publisher,
                Version = c.License.Version,
                Edition = c.License.Edition,
                Purchased = c.Entitlements
            }));
            XpoSession.RegisterView(session => LicenseCompliance(session).Select(c => new AssetsLicensesListModel
            {
                SoftwareLicenseID = c.License.SoftwareLicenseID,
                Name = c.License.Name,
                Publisher = c.Publisher
            }));
            XpoSession.RegisterView(session => session.Query<SoftwareTitle>().Select(t => new ApplicationSearchModel { SoftwareTitleID = t.SoftwareTitleID, FullName = t.FullName }));

            XpoSession.RegisterTableFunction("dbo.List_LicensesInBreach", (session, args) =>
                LicenseRows(session, LicenseCompliance(session).Where(c => c.InBreach)));
            XpoSession.RegisterTableFunction("dbo.GetAllLicenseExpiry", (session, args) => LicenseExpiry(session));
            XpoSession.RegisterTableFunction("dbo.Grid_LicenseAndMaintenanceExpiry", (session, args) =>
                LicenseAndMaintenanceExpiry(session, Convert.ToInt32(args[0])));

            XpoSession.RegisterTableFunction("dbo.Grid_LicenseComplianceListModel", (session, args) =>
                LicenseCompliance(session, (IEnumerable<string>)args[1]).Select(c => new LicenseComplianceListModel
                {
                    SoftwareLicenseID = c.License.SoftwareLicenseID,
                    Name = c.License.Name,
                    Publisher = c.Publisher,
                    Entitlements = c.Entitlements,
                    Consumption = c.Consumption,
                    Available = c.Entitlements - c.Consumption,
                    InBreach = c.InBreach
                }));
            XpoSession.RegisterTableFunction("dbo.Grid_ProductComplianceListModel", (session, args) =>
                ProductCompliance(session, (IEnumerable<string>)args[1]));
            XpoSession.RegisterTableFunction("dbo.Grid_PublisherComplianceListModel", (session, args) =>
                LicenseCompliance(session, (IEnumerable<string>)args[1]).Where(c => c.License.PublisherIDNullable.HasValue)
                    .GroupBy(c => new { PublisherID = c.License.PublisherIDNullable.Value, c.Publisher })
                    .Select(g => new PublisherComplianceListModel
                    {
                        PublisherID = g.Key.PublisherID,
                        PublisherName = g.Key.Publisher,
                        Entitlements = g.Sum(c => c.Entitlements),
                        Consumption = g.Sum(c => c.Consumption),
                        Available = g.Sum(c => c.Entitlements - c.Consumption),
                        LicensesInBreach = g.Count(c => c.InBreach)
                    }));

            XpoSession.RegisterProcedure("dbo.SearchForSoftwareTarget", (session, args) => SearchForSoftwareTarget(session, args.Cast<SprocParameter>().ToList()));
        }

        /// <summary>
        /// The licences with their entitlements (the licences bought on the licence itself and those of the purchases
        /// it is given) and their consumption (the adjusted consumption where it is set, else the licences that its
        /// allocations use). A licence is in breach where it consumes more than it is entitled to, unless its
        /// consumption is unlimited. Where groups are given, only the licences assigned (by location, business unit,
        /// cost centre or category) to one of them or to a group below one.
        /// </summary>
        /// <remarks>
        /// The dashboard's group level chooses the level of the groups that it offers for the filter; the rows, one for
        /// each licence, product or publisher, are the same at either level.
        /// </remarks>
        private static List<LicenseComplianceRow> LicenseCompliance(XpoSession session, IEnumerable<string> groups = null)
        {
            List<string> groupIDs = (groups ?? Enumerable.Empty<string>()).ToList();
            var allocations = session.Query<SoftwareLicenseAllocation>().ToList().ToLookup(a => a.SoftwareLicenseID);
            var transactions = session.Query<EntitlementTransaction>().ToList().ToLookup(t => t.SoftwareLicenseID);
            var publishers = session.Query<Vendor>().ToList().ToDictionary(v => v.VendorID, v => v.VendorName);
            return session.Query<SoftwareLicense>().ToList()
                .Where(l => groupIDs.Count == 0 || new[] { l.LocationID, l.BusinessUnitID, l.CostCenterID, l.CategoryID }
                    .Any(g => g != null && groupIDs.Any(f => g.StartsWith(f, StringComparison.Ordinal))))
                .Select(l =>
                {
                    int entitlements = l.NumberPurchased.GetValueOrDefault() + transactions[l.SoftwareLicenseID].Sum(t => t.Quantity);
                    int consumption = l.AdjustedConsumption ?? allocations[l.SoftwareLicenseID].Sum(a => a.NumberUsed);
                    string publisher;
                    publishers.TryGetValue(l.PublisherIDNullable.GetValueOrDefault(), out publisher);
                    return new LicenseComplianceRow
                    {
                        License = l,
                        Publisher = publisher,
                        Entitlements = entitlements,
                        Consumption = consumption,
                        InBreach = l.UnlimitedConsumption == 0 && consumption > entitlements
                    };
                })
                .ToList();
        }

        private static IEnumerable<LicenseListModel> LicenseRows(XpoSession session, IEnumerable<LicenseComplianceRow> licenses)
        {
            return licenses.Select(c => new LicenseListModel
            {
                SoftwareLicenseID = c.License.SoftwareLicenseID,
                Name = c.License.Name,
                Publisher = c.Publisher,
                Version = c.License.Version,
                Edition = c.License.Edition,
                LicenseTypeID = c.License.LicenseTypeID,
                ExpiryDate = c.License.ExpiryDate,
                Entitlements = c.Entitlements,
                Consumption = c.Consumption,
                Available = c.Entitlements - c.Consumption
            }).ToList();
        }

        /// <summary>
        /// dbo.Grid_ProductComplianceListModel: the compliance of each product, summed over the licences that
        /// cover it (through the applications they license or the products they name).
        /// </summary>
        private static IEnumerable<ProductComplianceListModel> ProductCompliance(XpoSession session, IEnumerable<string> groups)
        {
            var titleProducts = session.Query<SoftwareTitle>().ToList().ToDictionary(t => t.SoftwareTitleID, t => t.SoftwareTitleProductID);
            var licenseProducts = session.Query<SoftwareTitleLicense>().ToList()
                .Where(tl => titleProducts.ContainsKey(tl.SoftwareTitleID))
                .Select(tl => new { tl.SoftwareLicenseID, SoftwareTitleProductID = titleProducts[tl.SoftwareTitleID] })
                .Concat(session.Query<SoftwareLicenseProduct>().ToList().Select(p => new { p.SoftwareLicenseID, p.SoftwareTitleProductID }))
                .Distinct()
                .ToLookup(p => p.SoftwareLicenseID, p => p.SoftwareTitleProductID);
            var products = session.Query<SoftwareTitleProduct>().ToList().ToDictionary(p => p.SoftwareTitleProductID, p => p.ProductName);
            return LicenseCompliance(session, groups)
                .SelectMany(c => licenseProducts[c.License.SoftwareLicenseID].Where(products.ContainsKey).Select(p => new { ProductID = p, Compliance = c }))
                .GroupBy(p => p.ProductID)
                .Select(g => new ProductComplianceListModel
                {
                    SoftwareTitleProductID = g.Key,
                    ProductName = products[g.Key],
                    Entitlements = g.Sum(p => p.Compliance.Entitlements),
                    Consumption = g.Sum(p => p.Compliance.Consumption),
                    Available = g.Sum(p => p.Compliance.Entitlements - p.Compliance.Consumption),
                    LicensesInBreach = g.Count(p => p.Compliance.InBreach)
                })
                .ToList();
        }

        /// <summary>
        /// dbo.GetAllLicenseExpiry: the licences that have an expiry date or maintenance bought for them (maintenance
        /// purchases given to them) with one, expired ones too, by their expiry date or else their latest maintenance expiry.
        /// </summary>
        private static IEnumerable<LicenseListModel> LicenseExpiry(XpoSession session)
        {
            Dictionary<int, DateTime> maintenance = MaintenanceExpiries(session)
                .GroupBy(m => m.Item2)
                .ToDictionary(g => g.Key, g => g.Max(m => m.Item1.ExpiryDateNullable.Value));
            Func<SoftwareLicense, DateTime?> expiry = l => l.ExpiryDate ?? (maintenance.ContainsKey(l.SoftwareLicenseID) ? maintenance[l.SoftwareLicenseID] : (DateTime?)null);
            return LicenseRows(session, LicenseCompliance(session).Where(c => expiry(c.License).HasValue).OrderBy(c => expiry(c.License)));
        }

        /// <summary>
        /// The maintenance purchase lines that have an expiry date, each with a licence that takes entitlements from it.
        /// </summary>
        private static List<Tuple<PurchaseOrderDetail, int>> MaintenanceExpiries(XpoSession session)
        {
            return session.Query<PurchaseOrderDetail>().ToList()
                .Where(d => d.MaintenanceOrServiceAgreement && d.ExpiryDateNullable.HasValue)
                .Join(session.Query<EntitlementTransaction>().ToList(), d => d.PurchaseOrderDetailID, t => t.PurchaseOrderDetailID, (d, t) => Tuple.Create(d, t.SoftwareLicenseID))
                .ToList();
        }

        /// <summary>
        /// dbo.Grid_LicenseAndMaintenanceExpiry: the licences that expire from today to the threshold's number of days
        /// ahead, and the maintenance bought for licences (maintenance purchases given to them) that expires then, soonest first.
        /// </summary>
        private static IEnumerable<LicenseExpiryListModel> LicenseAndMaintenanceExpiry(XpoSession session, int thresholdDays)
        {
            DateTime from = DateTime.Today;
            DateTime to = from.AddDays(thresholdDays + 1);
            var licenses = session.Query<SoftwareLicense>().ToList();
            var maintenance = MaintenanceExpiries(session)
                .Where(m => m.Item1.ExpiryDateNullable >= from && m.Item1.ExpiryDateNullable < to)
                .Join(licenses, m => m.Item2, l => l.SoftwareLicenseID, (m, l) => new LicenseExpiryListModel
                {
                    SoftwareLicenseID = l.SoftwareLicenseID,
                    Name = l.Name,
                    IsMaintenance = true,
                    Description = m.Item1.ItemDescription,
                    ExpiryDate = m.Item1.ExpiryDateNullable.Value
                });
            return licenses.Where(l => l.ExpiryDate >= from && l.ExpiryDate < to)
                .Select(l => new LicenseExpiryListModel { SoftwareLicenseID = l.SoftwareLicenseID, Name = l.Name, ExpiryDate = l.ExpiryDate.Value })
                .Concat(maintenance)
                .OrderBy(e => e.ExpiryDate)
                .ToList();
        }

        /// <summary>
        /// dbo.SearchForSoftwareTarget: the applications (those that a licence covers, and with @IncludeUnlicensed the
        /// others too), products and licences whose names contain the search text, as many of them as @RowCount lets,
        /// and in the output parameters how many of each kind were found.
        /// </summary>
        private static object SearchForSoftwareTarget(XpoSession session, List<SprocParameter> parameters)
        {
            Func<string, SprocParameter> parameter = name => parameters.First(p => String.Equals(p.ParameterName, name, StringComparison.OrdinalIgnoreCase));
            string searchText = ((string)parameter("@SearchText").Value ?? String.Empty).Trim();
            Func<string, bool> found = name => (name ?? String.Empty).IndexOf(searchText, StringComparison.OrdinalIgnoreCase) >= 0;
            var licensedTitles = new HashSet<int>(session.Query<SoftwareTitleLicense>().Select(tl => tl.SoftwareTitleID));
            bool includeUnlicensed = Convert.ToBoolean(parameter("@IncludeUnlicensed").Value);

            var applications = session.Query<SoftwareTitle>().ToList().Where(t => found(t.FullName) && (includeUnlicensed || licensedTitles.Contains(t.SoftwareTitleID)))
                .Select(t => Target("Application", t.SoftwareTitleID, t.FullName)).ToList();
            var products = session.Query<SoftwareTitleProduct>().ToList().Where(p => found(p.ProductName))
                .Select(p => Target("Product", p.SoftwareTitleProductID, p.ProductName)).ToList();
            var licenses = session.Query<SoftwareLicense>().ToList().Where(l => found(l.Name))
                .Select(l => Target("License", l.SoftwareLicenseID, l.Name)).ToList();
            parameter("@NumApplications").Value = applications.Count;
            parameter("@NumProducts").Value = products.Count;
            parameter("@NumLicenses").Value = licenses.Count;

            return (Convert.ToBoolean(parameter("@IncludeApplications").Value) ? applications : Enumerable.Empty<IDictionary<string, object>>())
                .Concat(Convert.ToBoolean(parameter("@IncludeProducts").Value) ? products : Enumerable.Empty<IDictionary<string, object>>())
                .Concat(Convert.ToBoolean(parameter("@IncludeLicenses").Value) ? licenses : Enumerable.Empty<IDictionary<string, object>>())
                .Take(Convert.ToInt32(parameter("@RowCount").Value))
                .ToList();
        }

        private static IDictionary<string, object> Target(string type, int id, string name)
        {
            return new Dictionary<string, object> { { "TargetType", type }, { "TargetID", id }, { "Name", name } };
        }

        /// <summary>
        /// A licence with its entitlements and consumption.
        /// </summary>
        private sealed class LicenseComplianceRow
        {
            public SoftwareLicense License { get; set; }

            public string Publisher { get; set; }

            public int Entitlements { get; set; }

            public int Consumption { get; set; }

            public bool InBreach { get; set; }
        }
    }
}
