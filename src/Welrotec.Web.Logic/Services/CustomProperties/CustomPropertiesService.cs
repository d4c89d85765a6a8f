using Welrotec.Web.Core;
using Welrotec.Web.Core.Caching;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.CustomProperties;
using Welrotec.Web.Logic.Persistence;
using GalveTix.Compliance.Database.API;
using System.Collections.Generic;
using System.Linq;

namespace Welrotec.Web.Logic.Services.CustomProperties
{
	/// <summary>
	/// Service for accessing custom data properties from database
	/// </summary>
	public class CustomPropertiesService : LogicServiceBase<CustomPropertiesService>, ICustomPropertiesService
	{

		private Welrotec.Web.Logic.Persistence.CustomPropertyPersistenceStrategy m_persistence;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="CustomPropertiesService"/> class.
		/// </summary>
		/// <param name="databaseLayer">ComplianceDatabaseLayer to use to interact with database</param>
		/// <param name="persistence">The custom property persistence strategy.</param>
		public CustomPropertiesService(IComplianceDatabaseLayer databaseLayer, Persistence.CustomPropertyPersistenceStrategy persistence)
			: base(databaseLayer)
		{
			// Every load, save, delete and placement call delegates to this strategy, so it must
			// be present from construction.
			Ensure.ArgumentNotNull("persistence", persistence);

			m_persistence = persistence;
		}

		/// <summary>
		/// Retrieves the configuration data required to edit a new custom property (of the specified object type).
		/// The editor model is used as input to the edit view, which is responsible for populating the data itself.
		/// </summary>
		public CustomPropertyEditModel GetEmptyCustomPropertyForEdit(int objectTypeID)
		{
			return m_persistence.LoadEmpty(objectTypeID);
		}

		/// <summary>
		/// Retrieves the configuration data required to edit the specified custom property.
		/// The editor model is used as input to the edit view, which is responsible for populating the data itself.
		/// </summary>
		public CustomPropertyEditModel GetCustomPropertyForEdit(int customPropertyID)
		{			
			return m_persistence.Load(customPropertyID);
		}

		/// <summary>
		/// Performs the necessary cleanup for each object which has the specified ID.
		/// </summary>
		public void DeleteCustomProperty(int customPropertyID) { m_persistence.Delete(customPropertyID); }

		/// <summary>
		/// Saves the configuration data posted from the UI and populated into the editor model.
		/// </summary>
		public void SaveCustomProperty(CustomPropertyEditModel model) { m_persistence.Save(model); }

		/// <summary>
		/// Retrieves all the valid tabs/properties for the specified object type. Used to populate the 
		/// "Tabs/Properties" dropdown found on the custom property edit page.
		/// </summary>
		public void PopulatePlacementControls(CustomPropertyEditModel model)
		{
			// Both steps fill the same model in place and return nothing. Tabs and properties are
			// populated before subtypes.
			m_persistence.PopulateTabAndPropertyList(model);
			m_persistence.PopulateSubtypes(model);
		}
		
		/// <summary>
		/// Gets the UI ordering items.
		/// </summary>
		/// <param name="targetTypeID">The target type ID.</param>
		/// <param name="subTypeID">The subtype ID (optional).</param>
		/// <returns></returns>
		[Cache(CacheScope.UserSession, 60, "CustomProperties", CacheFlags.None)]
		public IEnumerable<UIItem> GetUIItems(int targetTypeID, int subTypeID)
		{
			// The Cache attribute keeps results per user session in the "CustomProperties" group.
			// A repeat call with the same IDs may be served from the cache and not reach
			// persistence.
			return m_persistence.GetUIItems(targetTypeID, subTypeID);
		}

		/// <summary>
		/// Gets the custom properties for a given targetType
		/// </summary>
		public IEnumerable<CustomPropertiesMetadataByTargetType> GetCustomPropertiesMetadataByTargetTypeID(int targetTypeID, bool allowSubTypes)
		{			
			// Redirects this entity's table to the dbo.GetAllCustomPropertiesForObject table
			// function with the two arguments. It must run before Query so that the query reads
			// from that function.
			Session.OverrideTableName<CustomPropertiesMetadataByTargetType>("dbo.GetAllCustomPropertiesForObject({0}, {1})", targetTypeID, allowSubTypes);
			return Session.Query<CustomPropertiesMetadataByTargetType>();
		}
	}
}
