/*
 * A custom property defined for one licence type, exposed through ICustomProperty as an ID, a name
 * and an object type ID that map onto its own columns.
 */
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A property that licences of one type have.
    /// </summary>
    public class SoftwareLicenseTypeProperty : DatabaseObject, ICustomProperty
    {
        [Key(true)]
        public int SoftwareLicenseTypePropertyID { get; set; }

        public int SoftwareLicenseTypeID { get; set; }

        public string PropertyName { get; set; }

        int ICustomProperty.ID
        {
            get { return SoftwareLicenseTypePropertyID; }
        }

        string ICustomProperty.Name
        {
            get { return PropertyName; }
            set { PropertyName = value; }
        }

        /// <summary>
        /// Writing the object type through the interface moves the property to another licence
        /// type.
        /// </summary>
        int ICustomProperty.ObjectTypeID
        {
            get { return SoftwareLicenseTypeID; }
            set { SoftwareLicenseTypeID = value; }
        }
    }
}
