using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A custom property of an object type, as its edit page shows it: its names, the kind of field,
    /// where the field goes on the object's edit page, and the subtypes of the objects that have it.
    /// </summary>
    public class CustomPropertyEditModel
    {
        public CustomPropertyEditModel()
        {
            DropDownList = new List<CustomPropertyDropDownListItem>();
            PropertyIDList = new int[0];
        }

        /// <summary>
        /// The key of the property's UI item; 0 for a new property.
        /// </summary>
        [Key]
        public int CustomPropertyID { get; set; }

        public int TargetTypeID { get; set; }

        public string TargetTypeName { get; set; }

        /// <summary>
        /// The subtypes of the objects that have the property; null where the object type has no subtypes.
        /// </summary>
        public StringWithMultiKey<int> SubTypeList { get; set; }

        /// <summary>
        /// Whether the object type has subtypes that the property is chosen for.
        /// </summary>
        public bool HasSubTypes
        {
            get { return SubTypeList != null && SubTypeList.ValueRange.Any(); }
        }

        public string ResourceName { get; set; }

        public string DisplayName { get; set; }

        public int UIFieldTypeID { get; set; }

        public int UIInsertTypeID { get; set; }

        public int UIAlignmentTypeID { get; set; }

        public int UIWidth { get; set; }

        /// <summary>
        /// The tab of the edit page that shows the field.
        /// </summary>
        public StringWithKey<string> TabID { get; set; }

        /// <summary>
        /// The property of the tab that the field goes before or after.
        /// </summary>
        public StringWithKey<string> TabPropertyID { get; set; }

        public string TabName { get; set; }

        public string RelativePositionTo { get; set; }

        /// <summary>
        /// The entries of a drop-down field.
        /// </summary>
        public IList<CustomPropertyDropDownListItem> DropDownList { get; set; }

        /// <summary>
        /// The keys of the property's rows, one for each subtype.
        /// </summary>
        public int[] PropertyIDList { get; set; }
    }
}
