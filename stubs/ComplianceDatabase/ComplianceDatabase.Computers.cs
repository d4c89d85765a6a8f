// Stand-in for the product's SQL Server compliance database (part of the database stand-in in
// stubs/ComplianceDatabase): the views, table functions and stored procedures of computers and
// virtual machines, each computing its answer from the stored rows.
using System;
using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.Computers;

namespace GalveTix.Compliance.Database.Impl.API
{
    public static partial class ComplianceDatabase
    {
        private static void RegisterComputers()
        {
            XpoSession.RegisterView(session => session.Query<ComplianceHistory>().Where(h => h.ObjectType == "ComplianceComputer").Select(h => new ComputerHistoryListModel
            {
                ComplianceComputerID = h.ObjectID,
                ComplianceHistoryID = h.ComplianceHistoryID,
                HistoryDate = h.HistoryDate,
                OperatorLogin = h.OperatorLogin,
                Action = h.Action,
                PropertyName = h.PropertyName,
                OldValue = h.OldValue,
                NewValue = h.NewValue
            }));
            XpoSession.RegisterView(session => session.Query<ComplianceComputer>().Select(c => new FNMPComplianceComputerLicense
            {
                ComplianceComputerID = c.ComplianceComputerID,
                IsActive = c.ComplianceComputerStatusID == (int)ComplianceComputerStatus.Active,
                IsServer = c.OperatingSystem != null && c.OperatingSystem.IndexOf("server", StringComparison.OrdinalIgnoreCase) >= 0
            }));
            XpoSession.RegisterView(session => session.Query<ComplianceComputer>().Select(c => new VmPropertiesSearchModel
            {
                ComplianceComputerID = c.ComplianceComputerID,
                Name = c.ComputerName,
                ComplianceComputerTypeID = c.ComplianceComputerTypeID
            }));
            XpoSession.RegisterView(session => session.Query<ComplianceComputer>().ToList().Select(c => new VirtualMachinesSearchModel
            {
                ComplianceComputerID = c.ComplianceComputerID,
                Name = c.ComputerName,
                ComplianceComputerTypeID = c.ComplianceComputerTypeID,
                HostName = session.Query<VirtualMachineInfo>().Where(v => v.ComplianceComputerID == c.ComplianceComputerID).Select(v => v.HostName).FirstOrDefault()
            }));
            XpoSession.RegisterProcedure("dbo.ProcessAlertsForComplianceComputers", (session, args) => ProcessComputerAlerts(session, Convert.ToString(args[0])));
        }

        /// <summary>
        /// dbo.ProcessAlertsForComplianceComputers: the alerts of the listed computers that no longer exist are dropped.
        /// </summary>
        private static object ProcessComputerAlerts(XpoSession session, string computerIDs)
        {
            var ids = (computerIDs ?? String.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(Int32.Parse).ToList();
            var gone = ids.Where(id => session.GetObjectByKey<ComplianceComputer>(id) == null).ToList();
            foreach (Alert alert in session.Query<Alert>().Where(a => a.ComplianceComputerIDNullable.HasValue && gone.Contains(a.ComplianceComputerIDNullable.Value)).ToList())
            {
                session.Delete(alert);
            }
            return null;
        }
    }
}
