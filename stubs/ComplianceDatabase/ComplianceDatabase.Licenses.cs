// Stand-in for the product's SQL Server compliance database (part of the database stand-in in
// stubs/ComplianceDatabase): the views, table functions and stored procedures of licences.
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpo.DB;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.Licenses.PVU;

namespace GalveTix.Compliance.Database.Impl.API
{
    public static partial class ComplianceDatabase
    {
        private static void RegisterLicenses()
        {
            RegisterLicenseLists();
            // PVU consumption: the PVU points that a licence's allocations to computers consume, by
            // the region of the computers' locations (0 where unknown); all of it from inventory other than ILMT.
            XpoSession.RegisterTableFunction("dbo.TableSoftwareLicensePVUPointsConsumedPerHostSCDTotalsCurrentUser", (session, args) =>
                PvuConsumptionByRegion(session, Convert.ToInt32(args[0])));
            XpoSession.RegisterTableFunction("dbo.TableSoftwareLicensePVUPointsPeakPerHostSCDTotalsCurrentUser", (session, args) =>
                PvuConsumptionByRegion(session, Convert.ToInt32(args[0])));
            XpoSession.RegisterTableFunction("dbo.TableSoftwareLicensePVUPointsPeakConsumedTotalsPerSourceCurrentUser", (session, args) =>
                new[] { new PvuConsumptionBySourceModel { ConsumedFromILMT = 0, ConsumedFromOther = PvuConsumptionByRegion(session, Convert.ToInt32(args[0])).Sum(r => r.Consumed) } });
            // The current PVU reconciliation period: the calendar quarter so far.
            XpoSession.RegisterProcedure("dbo.PVULicenseReconcileGetCurrentPeriod", (session, args) =>
            {
                DateTime now = DateTime.Now;
                ((SprocParameter)args[0]).Value = new DateTime(now.Year, (now.Month - 1) / 3 * 3 + 1, 1);
                ((SprocParameter)args[1]).Value = now;
                return null;
            });
        }

        private static IEnumerable<PvuConsumptionByRegionModel> PvuConsumptionByRegion(XpoSession session, int licenseID)
        {
            return session.Query<SoftwareLicenseAllocation>()
                .Where(a => a.SoftwareLicenseID == licenseID && a.ComplianceComputerIDNullable.HasValue && a.SoftwareLicenseExemptionReasonIDNullable == null)
                .ToList()
                .GroupBy(a => 0)
                .Select(g => new PvuConsumptionByRegionModel { RegionID = g.Key, Consumed = g.Sum(a => a.NumberAllocated), IsEligibleInventory = true })
                .ToList();
        }
    }
}
