/*
 * Serves the Oracle instance pages. Grid and lookup reads first point the shared Session at a
 * view, table or table function, then query it, so each query must run right after its setup call.
 * Edits to instances, EBS applications and EBS server instances are all turned into an
 * OracleInstanceEditModel and saved through the edit persistence strategy. Feature usage comes
 * from one of two sources: the asynchronous API client, which gets a request built by buildModel
 * in the other part of this class, or the on-premises database client, whose answer is replaced
 * when it disagrees with the inventory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AttributeInfo = GalveTix.Compliance.Database.API.AttributeInfo;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Core.Persistence;
using Welrotec.Web.Data.ViewModels.OracleInstance;
using Welrotec.Web.Logic.Persistence;
using Welrotec.Web.Logic.Services.SystemSettings;
using GalveTix.Compliance.Database.API;
using DevExpress.Xpo;
using Welrotec.Web.Data.ViewModels;

namespace Welrotec.Web.Logic.Services.OracleInstance
{
	/// <summary>
	/// Class OracleInstanceService.
	/// </summary>
	public partial class OracleInstanceService : LogicServiceBase<IOracleInstanceService>, IOracleInstanceService
	{

		/// <summary>
		/// Set once by the constructor and not reassigned. The strategy both loads and saves every
		/// instance edit in this class.
		/// </summary>
		private readonly OracleInstanceEditPersistenceStrategy oracleInstanceEditPersistenceStrategy;
		private readonly ISystemSettingsService m_systemSettings;
		private readonly IOracleInstanceOptionClient oracleInstanceOptionClient;
		private readonly IOracleInstanceOptionDBClient oracleInstanceOptionDBClient;

		/// <summary>
		/// Initializes a new instance of the <see cref="OracleInstanceService"/> class.
		/// </summary>
		/// <param name="databaseLayer">The database layer.</param>
		/// <param name="oracleInstanceEditPersistenceStrategy">The Oracle instance persistence strategy.</param>
		/// <param name="systemSettings">The system settings service.</param>
		/// <param name="oracleInstanceOptionClient">The Oracle instance option client.</param>
		/// <param name="oracleInstanceOptionDBClient">The Oracle instance option database client.</param>
		public OracleInstanceService(
		   IComplianceDatabaseLayer databaseLayer,
		   OracleInstanceEditPersistenceStrategy oracleInstanceEditPersistenceStrategy,
		   ISystemSettingsService systemSettings,
		   IOracleInstanceOptionClient oracleInstanceOptionClient,
           IOracleInstanceOptionDBClient oracleInstanceOptionDBClient
        ) : base(databaseLayer)
		{
			// Each dependency is checked before any of them is stored.
			Ensure.ArgumentNotNull("persistence", oracleInstanceEditPersistenceStrategy);
			Ensure.ArgumentNotNull("system settings",systemSettings);
			Ensure.ArgumentNotNull(nameof(oracleInstanceOptionClient), oracleInstanceOptionClient);
			Ensure.ArgumentNotNull(nameof(oracleInstanceOptionDBClient), oracleInstanceOptionDBClient);
           
			this.oracleInstanceEditPersistenceStrategy = oracleInstanceEditPersistenceStrategy;
			this.m_systemSettings = systemSettings;
			this.oracleInstanceOptionClient = oracleInstanceOptionClient;
			this.oracleInstanceOptionDBClient = oracleInstanceOptionDBClient;
		}

		public IEnumerable<OracleInstanceHistoryListModel> GetOracleInstanceHistory(int oracleInstanceId)
		{
			return
				Session.GetHistoryModel<OracleInstanceHistoryListModel>(
					h => h.InstanceID == oracleInstanceId);
		}

		public IEnumerable<OracleInstanceAttributesListModel> GetOracleInstanceAttributes(int oracleInstanceId)
		{
			// The Id of each row is the attribute's name, so two attributes with the same name
			// would share an Id in the grid.
			var attributes = DatabaseLayer.Procedures.InstanceAttributeGetAllByInstanceID(oracleInstanceId);
			return attributes.Select(attribute => new OracleInstanceAttributesListModel()
			{
				Id = attribute.AttributeName,
				AttributeName = attribute.AttributeName,
				AttributeValue = attribute.AttributeValue
			});
		}

		public OracleInstanceEditModel GetOracleInstance(int oracleInstanceId)
		{
			var model = oracleInstanceEditPersistenceStrategy.Load(oracleInstanceId);
	
			return model;
		}

		public IEnumerable<OracleInstanceOptionsListModel> GetOracleInstanceOptions(int oracleInstanceId, ListChanges<int, OracleInstanceOptionsEditModel> changes)
		{
            var genericInstance = DatabaseLayer.Instance.GetByID(oracleInstanceId);
			// An instance that is missing or has an ID of zero or less gives an empty list, and
			// the session is left unchanged.
			if (genericInstance == null || genericInstance.InstanceID <= 0)
			{
				return new List<OracleInstanceOptionsListModel>();
			}		
			// The table function takes the instance's software title, instance and computer IDs in
			// that order, with the pending grid changes bound as @Changes. The next query reads
			// from it.
			Session.SetChangesTableFunction("dbo.Grid_OracleInstanceOptionsByInstance({0}, {1}, {2}, @Changes)", changes, genericInstance.SoftwareTitleID, genericInstance.InstanceID, genericInstance.ComplianceComputerID);	
			return Session.Query<OracleInstanceOptionsListModel>();
		}

        public async Task<OracleInstanceOptionFeatureUsageModel> GetFeatureUsage(int instanceID, int optionSoftwareTitleID, bool usedInInventory)
		{
            // The request carries the option's full name, the instance's name, host and scan date,
            // the current tenant and both current cultures.
            var usageApiModel = buildModel(instanceID, optionSoftwareTitleID, usedInInventory);
            var usageModel = await oracleInstanceOptionClient.GetFeatureUsage(usageApiModel);
            return usageModel;
        }

        public OracleInstanceOptionFeatureUsageModel GetFeatureUsageOnPrem(int instanceID, int optionSoftwareTitleID, bool usedInInventory)
        {
            // The database client's answer is kept when its IsUsed matches the inventory's flag.
            // Otherwise the inventory's flag wins and the evidence list becomes a single
            // basic-check entry. For example, if the client says unused but usedInInventory is
            // true, the result is IsUsed true with one evidence that is also marked used.
            var oracleOptionFeatureUsageModel = oracleInstanceOptionDBClient.GetFeatureUsage(instanceID, optionSoftwareTitleID);
            if (oracleOptionFeatureUsageModel.IsUsed != usedInInventory)
            {  
                oracleOptionFeatureUsageModel.IsUsed = usedInInventory;
                oracleOptionFeatureUsageModel.Evidences = new OracleInstanceOptionFeatureUsageDataModelEvidence[] {
                new OracleInstanceOptionFeatureUsageDataModelEvidence()
                {
                    IsUsed = usedInInventory,
                    MessageKey = "OracleTransparency_UsageDetailsNotFound",
                    MessageParameters = new string[0],
                    Key = "OT_BASIC_CHECK"
                }};
            }
            return oracleOptionFeatureUsageModel;
        }

		public IEnumerable<OracleInstanceUserListModel> GetOracleInstanceUsers(int oracleInstanceId, ListChanges<int, OracleUsersEditModel> changes)
		{
			Session.SetChangesTableFunction("dbo.Grid_OracleInstanceUsersByInstance({0}, @Changes)", changes, oracleInstanceId);
			return Session.Query<OracleInstanceUserListModel>();
		}

		public bool IsOracleUserExists(int oracleInstanceId, string userName)
		{
            // Names are compared after lowercasing both with the current culture. A matching row
            // whose Id is zero or less counts as not existing.
            var oracleUser = GetOracleInstanceUsers(oracleInstanceId, null).Where(user => user.Name.ToLower() == userName.ToLower()).FirstOrDefault();
            return oracleUser != null && oracleUser.Id > 0;
		}

		public IEnumerable<OracleInstanceUserSearchListModel> GetOracleUsers()
		{
			// Lists the Oracle users of all instances, for the search that picks a user to add.
			Session.OverrideTableName<OracleInstanceUserSearchListModel>("dbo.Grid_OracleUsers");
			return Session.Query<OracleInstanceUserSearchListModel>();
		}

		public void SaveOracleInstance(OracleInstanceEditModel model)
		{
			oracleInstanceEditPersistenceStrategy.Save(model);
		}

		public OracleEBSApplicationEditModel GetOracleEBSApplicationModelForEdit(int id)
		{
			var oracleInstance = GetOracleInstance(id);
			Ensure.NotNull(nameof(oracleInstance), oracleInstance);
			// The parent server instance may be missing, and then EBSServerInstance is an empty
			// string.
			Instance serverInstance = DatabaseLayer.Instance.GetByID(oracleInstance.ParentInstanceId);
			
			var oracleEbsApplicationModel = new OracleEBSApplicationEditModel()
			{
				Application = oracleInstance.Application,
				ApplicationId = oracleInstance.ApplicationId,
				Computer = oracleInstance.Computer,
				EBSServerInstance = serverInstance != null ? serverInstance.InstanceName : string.Empty,
				Id = oracleInstance.Id,
				LastInventoryDate = oracleInstance.LastInventoryDate,
				Name = oracleInstance.Name,
			};
			return oracleEbsApplicationModel;
		}
		/// <summary>
		/// BusinessApplication is shown as Application and Licensable as IsLicensable.
		/// SaveOracleEBSServerInstance maps both back.
		/// </summary>
		public OracleEBSServerInstanceEditModel GetOracleEBSServerInstanceEditModelForEdit(int id)
		{
			var oracleInstance = GetOracleInstance(id);
			Ensure.NotNull(nameof(oracleInstance), oracleInstance);
			var oracleEbsServerInstanceEditModel = new OracleEBSServerInstanceEditModel()
			{
				Application = oracleInstance.BusinessApplication,
				Computer = oracleInstance.Computer,
				Id = oracleInstance.Id,
				LastInventoryDate = oracleInstance.LastInventoryDate,
				Name = oracleInstance.Name,
				IsLicensable= oracleInstance.Licensable
			};

			return oracleEbsServerInstanceEditModel;
		}
		public IEnumerable<OracleEBSServerApplicationsListModel> GetOracleServerInstanceApplications(int oracleServerInstanceId, ListChanges<int, OracleEBSServerApplicationsListModel> changes)
		{
			// The grid reads the applications from a table function keyed by the server instance's
			// ID.
			Session.OverrideTableName<OracleEBSServerApplicationsListModel>("dbo.Grid_OracleEbsServerInstanceApplicationsByInstance({0})", oracleServerInstanceId);
			return Session.Query<OracleEBSServerApplicationsListModel>();
		}

		public void SaveOracleEBSApplication(OracleEBSApplicationEditModel model)
		{
			// Only Id, Name and OracleUsers are set on the model handed to the persistence
			// strategy.
			var oracleInstanceEditModelForEdit = new OracleInstanceEditModel()
			{
				Id = model.Id,
				Name = model.Name,
				OracleUsers = model.OracleUsers
			};
			oracleInstanceEditPersistenceStrategy.Save(oracleInstanceEditModelForEdit);
		}

		public void SaveOracleEBSServerInstance(OracleEBSServerInstanceEditModel model)
		{
			// A null application is saved as an empty string, so the edit model never carries a
			// null BusinessApplication.
			var oracleInstanceEditModelForEdit = new OracleInstanceEditModel()
			{
				Id = model.Id,
				Name = model.Name,
				BusinessApplication = model.Application ?? string.Empty,
				Licensable = model.IsLicensable
			};
			oracleInstanceEditPersistenceStrategy.Save(oracleInstanceEditModelForEdit);
		}

		public IEnumerable<OracleDbVersion> GetOracleDbVersions()
		{
			// The version list is read straight from its table through the same session override
			// used by the grids.
			Session.OverrideTableName<OracleDbVersion>("dbo.OracleDBversion");
			return Session.Query<OracleDbVersion>();
		}

		public IEnumerable<OracleDBEdition> GetOracleDBEditions()
		{
			// The edition list works the same way as the version list, reading its own table.
			Session.OverrideTableName<OracleDBEdition>("dbo.OracleDBEdition");
			return Session.Query<OracleDBEdition>();
		}
    }
}
