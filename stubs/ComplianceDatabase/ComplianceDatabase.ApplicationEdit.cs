// Stand-in for the product's SQL Server compliance database (part of the database stand-in in
// stubs/ComplianceDatabase): the views, table functions and stored procedures that editing an application
// reads and runs, each computing its answer from the stored rows.
using System;
using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.Applications;

namespace GalveTix.Compliance.Database.Impl.API
{
    public static partial class ComplianceDatabase
    {
        private static void RegisterApplicationEdit()
        {
            XpoSession.RegisterView(session => HistoryRows<ApplicationHistoryListModel>(session, h => h.ObjectType == "SoftwareTitle", (row, h) => row.SoftwareTitleID = h.ObjectID));
            XpoSession.RegisterView(session =>
            {
                Dictionary<int, SoftwareTitlePublisher> publishers = session.Query<SoftwareTitlePublisher>().ToDictionary(p => p.SoftwareTitlePublisherID);
                return session.Query<SoftwareTitleProduct>().ToList().Select(p => new SoftwareTitleProductInfo
                {
                    SoftwareTitleProductID = p.SoftwareTitleProductID,
                    ProductName = p.ProductName,
                    SoftwareTitlePublisherID = p.SoftwareTitlePublisherID,
                    PublisherName = publishers.ContainsKey(p.SoftwareTitlePublisherID) ? publishers[p.SoftwareTitlePublisherID].PublisherName : null,
                    IsLocal = p.IsLocal
                });
            });
            XpoSession.RegisterView(session => session.Query<SoftwareTitleServicePack>().OrderBy(p => p.SoftwareTitleServicePackID).ToList().Select(p => new ApplicationServicePackListModel
            {
                SoftwareTitleVersionID = p.SoftwareTitleVersionID,
                Name = p.ServicePackName,
                EndOfSupportDate = p.EndOfSupportDate
            }));
            XpoSession.RegisterView(session =>
            {
                Dictionary<int, string> types = session.Query<SoftwareLicenseType>().ToList().ToDictionary(t => t.SoftwareLicenseTypeID, t => t.TypeDefaultValue);
                return session.Query<SoftwareLicense>().OrderBy(l => l.SoftwareLicenseID).ToList().Select(l => new ApplicationLicenseConsumptionListModel
                {
                    LicenseId = l.SoftwareLicenseID,
                    Name = l.Name,
                    LicenseType = types.ContainsKey(l.LicenseTypeID) ? types[l.LicenseTypeID] : null
                });
            });
            XpoSession.RegisterTableFunction("dbo.SimpleTable_ApplicationEndOfSupportLifeListModel", (session, args) =>
            {
                int id = Convert.ToInt32(args[0]);
                return session.Query<SoftwareTitle>().Where(t => t.SoftwareTitleID == id && (t.EndOfLifeDate != null || t.CustomEndOfSupportLifeDate != null)).ToList()
                    .Select(t => new ApplicationEndOfSupportLifeListModel
                    {
                        SoftwareTitleID = id,
                        Name = t.FullName,
                        EndDate = t.HasCustomEndOfSupportLife ? t.CustomEndOfSupportLifeDate : t.EndOfLifeDate
                    });
            });
            XpoSession.RegisterProcedure("dbo.GetAlertsByApplicationIds", (session, args) =>
            {
                return AlertsOfApplications(session, args.Select(a => Convert.ToInt32(ArgumentValue(a))));
            });
            XpoSession.RegisterProcedure("dbo.ProcessAlertsForSoftwareTitleEvidence", (session, args) =>
            {
                var evidenceIDs = new HashSet<int>(IDsOf(args[0]));
                int[] titleIDs = session.Query<SoftwareTitleInstallerEvidence>().Where(l => evidenceIDs.Contains(l.InstallerEvidenceID)).Select(l => l.SoftwareTitleID).Distinct().ToArray();
                ComplianceProcedures.ProcessAlertsForSoftwareTitles(session, titleIDs);
                return null;
            });
            XpoSession.RegisterProcedure("dbo.SoftwareTitleCheckUpDowngradeVersionAndEditionAfterWeightChangeByProductID", (session, args) =>
            {
                int productID = Convert.ToInt32(args[0]);
                // The licences of the product take the applications that their upgrade and downgrade rights now cover.
                var layer = new ComplianceDatabaseLayer();
                int[] licenseIDs = session.Query<SoftwareLicenseProduct>().Where(p => p.SoftwareTitleProductID == productID).Select(p => p.SoftwareLicenseID).Distinct().ToArray();
                foreach (int licenseID in licenseIDs)
                {
                    layer.Procedures.ReApplySoftwareTitlesByUpDownGradeRights(layer, licenseID);
                }
                return null;
            });
        }
    }
}
