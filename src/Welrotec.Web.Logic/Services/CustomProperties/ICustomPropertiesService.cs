using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.CustomProperties;
using GalveTix.Compliance.Database.API;
using System;
using System.Collections.Generic;

namespace Welrotec.Web.Logic.Services.CustomProperties
{
    /// <summary>
    /// Edits custom properties attached to an object type. A new property starts from
    /// GetEmptyCustomPropertyForEdit with the object type id, and an existing one is loaded by its
    /// own id. PopulatePlacementControls fills the given model in place and returns nothing, so the
    /// caller keeps using the same instance afterwards. GetUIItems needs both the target type and
    /// its subtype.
    /// </summary>
    public interface ICustomPropertiesService : ILogicService, IDisposable
    {
        /// <summary>
        /// Make a CustomPropertyEditModel
        /// </summary>
        /// <param name="objectTypeID">objectTypeID of CustomProperty</param>
        /// <returns>CustomPropertyEditModel for that objectTypeID</returns>
        CustomPropertyEditModel GetEmptyCustomPropertyForEdit(int objectTypeID);

        /// <summary>
        /// Make a CustomPropertyEditModel
        /// </summary>
        /// <param name="customPropertyID">ID of the customProperty wants to return</param>
        /// <returns>CustomPropertyEditModel for that ID</returns>
        CustomPropertyEditModel GetCustomPropertyForEdit(int customPropertyID);

        /// <summary>
        /// Remove a CustomProperty
        /// </summary>
        /// <param name="customPropertyID">ID of CustomProperty wants to remove</param>
        void DeleteCustomProperty(int customPropertyID);

        /// <summary>
        /// Save CustomPropertyEdit Model into DB
        /// </summary>
        /// <param name="model">CustomPropertyEdit Model wants to save</param>
        void SaveCustomProperty(CustomPropertyEditModel model);

        /// <summary>
        /// Fetch control From Placement PCFG
        /// </summary>
        /// <param name="model">construct TypeID and SubTypeID in the CustomPropertyModel</param>
        void PopulatePlacementControls(CustomPropertyEditModel model);

        /// <summary>
        /// Gets all UIItems for the target type
        /// </summary>
        /// <param name="targetTypeID">Target type</param>
        /// <param name="subTypeID">SubType</param>
        /// <returns>IEnumerable of UIItem</returns>
        IEnumerable<UIItem> GetUIItems(int targetTypeID, int subTypeID);

        /// <summary>
        /// Gets the custom properties metadata for the target type
        /// </summary>
        /// <param name="targetTypeID">Target type</param>
        /// <returns>IEnumerable of CustomPropertiesMetadataByTargetType</returns>
        IEnumerable<CustomPropertiesMetadataByTargetType> GetCustomPropertiesMetadataByTargetTypeID(int targetTypeID, bool allowSubTypes);
    }
}
