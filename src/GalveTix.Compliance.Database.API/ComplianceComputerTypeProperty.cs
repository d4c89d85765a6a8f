/*
 * Defines a custom property for one computer type. Explicit ICustomProperty members map the
 * interface's ID, Name and ObjectTypeID onto this class's key, PropertyName and
 * ComplianceComputerTypeID.
 */
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A custom property that the tenant defined for computers of one type.
    /// </summary>
    public class ComplianceComputerTypeProperty : DatabaseObject, ICustomProperty
    {
        [Key(true)]
        public int ComplianceComputerTypePropertyID { get; set; }

        public int ComplianceComputerTypeID { get; set; }

        public string PropertyName { get; set; }

        /// <summary>
        /// Read-only through the interface, as Key(true) has the key generated.
        /// </summary>
        int ICustomProperty.ID
        {
            get { return ComplianceComputerTypePropertyID; }
        }

        string ICustomProperty.Name
        {
            get { return PropertyName; }
            set { PropertyName = value; }
        }

        /// <summary>
        /// Through the interface, the computer type counts as the object type, so setting it moves
        /// the property to another computer type.
        /// </summary>
        int ICustomProperty.ObjectTypeID
        {
            get { return ComplianceComputerTypeID; }
            set { ComplianceComputerTypeID = value; }
        }
    }
}
