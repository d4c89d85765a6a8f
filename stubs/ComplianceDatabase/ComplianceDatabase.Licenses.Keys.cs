// Stand-in for the product's SQL Server compliance database (part of the database stand-in in
// stubs/ComplianceDatabase): the views, table functions and stored procedures of licence keys, licence
// metrics and the publishers of licences, each computing its answer from the stored rows.
using System;
using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;
using Welrotec.Web.Data.ViewModels;

namespace GalveTix.Compliance.Database.Impl.API
{
    public static partial class ComplianceDatabase
    {
        private static void RegisterLicenseKeys()
        {
            // The keys that can be chosen for a licence's allocations: the licence's keys.
            XpoSession.RegisterView(session => session.Query<SoftwareLicenseKey>().Select(k => new LicenseKeySelectionModel
            {
                SoftwareLicenseID = k.SoftwareLicenseID,
                KeyID = k.SoftwareLicenseKeyID,
                Value = k.KeyValue
            }));

            // The publishers of the licences, limited, where groups are given, to licences assigned to those
            // groups or to groups beneath them.
            XpoSession.RegisterTableFunction("dbo.Grid_PublisherComplianceListModel", (session, args) =>
                PublishersOfLicenses(session, (IEnumerable<string>)args[1]));

            // Removes a metric that the operators defined, where no licence is measured by it.
            XpoSession.RegisterProcedure("dbo.SoftwareLicenseMetricRemoveUserDefinedById", (session, args) =>
            {
                int metricID = Convert.ToInt32(args[0]);
                if (!session.Query<SoftwareLicense>().Any(l => l.SoftwareLicenseMetricIDNullable == metricID))
                {
                    foreach (SoftwareLicenseMetricInfo metric in session.Query<SoftwareLicenseMetricInfo>().Where(m => m.SoftwareLicenseMetricID == metricID).ToList())
                    {
                        session.Delete(metric);
                    }
                }
                return null;
            });
        }

        /// <summary>
        /// One row for each publisher (vendor) of the licences in the groups; all licences where no groups are given.
        /// </summary>
        private static IEnumerable<PublisherComplianceListModel> PublishersOfLicenses(XpoSession session, IEnumerable<string> groups)
        {
            List<string> groupExIDs = (groups ?? Enumerable.Empty<string>()).ToList();
            IEnumerable<SoftwareLicense> licenses = session.Query<SoftwareLicense>().Where(l => l.PublisherIDNullable != null).ToList();
            if (groupExIDs.Count > 0)
            {
                var assigned = new HashSet<int>(session.Query<SoftwareLicenseGroupAllocationExInfo>()
                    .Where(a => a.GroupExID != null && groupExIDs.Any(g => a.GroupExID.StartsWith(g, StringComparison.Ordinal)))
                    .Select(a => a.SoftwareLicenseID));
                licenses = licenses.Where(l => assigned.Contains(l.SoftwareLicenseID));
            }
            var publisherIDs = new HashSet<int>(licenses.Select(l => l.PublisherIDNullable.Value));
            return session.Query<Vendor>()
                .Where(v => publisherIDs.Contains(v.VendorID))
                .OrderBy(v => v.VendorName)
                .Select(v => new PublisherComplianceListModel { PublisherID = v.VendorID, PublisherName = v.VendorName })
                .ToList();
        }
    }
}
