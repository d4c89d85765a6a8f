/*
 * Persists a one-off spreadsheet upload as a new compliance connection. DoLoad ignores its key and
 * returns an empty ComplianceConnection. MapFromModel fills that connection from the model and
 * sets fixed values for type, source, expiry and flags, and DoSave writes it through
 * DatabaseLayer.ComplianceConnection.Save. MapToModel copies nothing back into the model.
 */
using Welrotec.Web.Core.Persistence;
using Welrotec.Web.Data.ViewModels.DataFeeds;
using GalveTix.Compliance.Database.API;

namespace Welrotec.Web.Logic.Persistence
{
    public class InventoryOneOffImportStrategy : SimplePersistenceStrategy<InventoryOneOffImportModel, ComplianceConnection>
    {
        #region Constructors
        public InventoryOneOffImportStrategy(IComplianceDatabaseLayer databaseLayer) : base(databaseLayer)
        {
        }
        #endregion

        #region Overrides
        protected override void MapToModel(ComplianceConnection complianceConnection, InventoryOneOffImportModel model)
        {
        }
        protected override void MapFromModel(InventoryOneOffImportModel model, ComplianceConnection complianceConnection)
        {
            complianceConnection.ConnectionExID = model.ConnectionExID;
            // The stored name combines the name with the external id. For example, ConnectionName
            // "Stock" and ConnectionExID 12 give "Stock_12", while ConnectionNameDisplayName below
            // keeps "Stock".
            complianceConnection.ConnectionName = model.ConnectionName + "_" + model.ConnectionExID.ToString();
            complianceConnection.ConnectionTypeID = 4;
            complianceConnection.SourceType = "One-off upload";
            complianceConnection.SourceTypeDisplayName = "One-off upload";
            complianceConnection.ExpiryPeriod = 0;
            complianceConnection.ConnectionNameDisplayName = model.ConnectionName;
            complianceConnection.Enabled = true;
            complianceConnection.PrimaryConnection = false;

            // Without a folder, ConnectionString keeps whatever value the freshly created
            // connection holds.
            if (!string.IsNullOrEmpty(model.ConnectionFolder))
            {
                complianceConnection.ConnectionString = SpreadsheetConnectionHelper.GetCSVConnectionString(model.SpreadsheetType, model.ConnectionFolder);
            }
        }

        protected override ComplianceConnection DoLoad(int key)
        {
            return new ComplianceConnection();
        }

        /// <summary>
        /// Only the connection is saved; the model argument is not read here.
        /// </summary>
        protected override void DoSave(InventoryOneOffImportModel model, ComplianceConnection connection)
        {
            DatabaseLayer.ComplianceConnection.Save(connection);
        }

        #endregion
    }
}
