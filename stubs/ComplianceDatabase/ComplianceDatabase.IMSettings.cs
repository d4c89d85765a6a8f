// Stand-in for the product's SQL Server compliance database (part of the database stand-in in
// stubs/ComplianceDatabase): the views, table functions and stored procedures of the inventory settings
// and the inventory agents' status.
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
        private static void RegisterIMSettings()
        {
            // dbo.GetAlertsByAgentVersions(@Version): the alerts about an inventory agent version, that is the
            // alerts about no computer, device, beacon, licence, contract, purchase or application whose
            // argument is the version; oldest first, with their type's name and message.
            XpoSession.RegisterProcedure("dbo.GetAlertsByAgentVersions", (session, args) =>
            {
                object value = ArgumentValue(args.FirstOrDefault());
                string version = Convert.ToString(value);
                return AlertRows(session, a => a.MessageArgument == version && a.ComplianceComputerIDNullable == null && a.DeviceIDNullable == null
                    && a.BeaconIDNullable == null && a.SoftwareLicenseIDNullable == null && a.ContractIDNullable == null
                    && a.PurchaseOrderDetailIDNullable == null && a.SoftwareTitleIDNullable == null);
            });

            // dbo.Grid_AgentStatus: one row for each computer that an inventory agent has reported, with the date of
            // its latest report.
            XpoSession.RegisterTableFunction("dbo.Grid_AgentStatus", (session, args) =>
                session.Query<ComplianceComputer>().Where(c => c.InventoryDate != null).OrderBy(c => c.ComputerName).ToList()
                    .Select(c => new InventoryAgentStatusModel
                    {
                        ComplianceComputerID = c.ComplianceComputerID,
                        ComputerName = c.ComputerName,
                        LatestVersionIdentifiedDate = c.InventoryDate
                    }).ToList());
        }
    }
}
