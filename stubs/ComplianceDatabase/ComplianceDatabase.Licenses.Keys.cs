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
    }
}
