using Welrotec.Web.Data.ViewModels;
using GalveTix.Compliance.Database.API;
using System.Collections.Generic;
using Welrotec.Web.Data.ViewModels.CustomProperties;

namespace Welrotec.Web.Logic.Services.CustomProperties
{
	/// <summary>
	/// Interface for accessing custom data properties from database
	/// </summary>
	public interface ICustomPropertiesService
	{
		/// <summary>
		/// Retrieves the configuration data required to edit a new custom property (of the specified object type).
		/// The editor model is used as input to the edit view, which is responsible for populating the data itself.
		/// </summary>
		CustomPropertyEditModel GetEmptyCustomPropertyForEdit(int objectTypeID);

		/// <summary>
		/// Retrieves the configuration data required to edit the specified custom property.
		/// The editor model is used as input to the edit view, which is responsible for populating the data itself.
		/// </summary>
		CustomPropertyEditModel GetCustomPropertyForEdit(int customPropertyID);

		/// <summary>
		/// Performs the necessary cleanup for each object which has the specified ID.
		/// </summary>
		void DeleteCustomProperty(int customPropertyID);

		/// <summary>
		/// Saves the configuration data posted from the UI and populated into the editor model.
		/// </summary>
		void SaveCustomProperty(CustomPropertyEditModel model);

		/// <summary>
		/// Retrieves all the valid tabs/properties for the specified object type.
		/// </summary>
		void PopulatePlacementControls(CustomPropertyEditModel model);

		/// <summary>
		/// Gets the UI ordering items.
		/// </summary>
		/// <param name="targetTypeID">The target type ID.</param>
		/// <param name="subTypeID">The subtype ID (optional).</param>
		/// <returns></returns>
		IEnumerable<UIItem> GetUIItems(int targetTypeID, int subTypeID);

		/// <summary>
		/// Gets the custom properties for a given targetType using the database function: GetAllCustomPropertiesForObject
		/// </summary>
		IEnumerable<CustomPropertiesMetadataByTargetType> GetCustomPropertiesMetadataByTargetTypeID(int targetTypeID, bool allowSubTypes);
	}
}
