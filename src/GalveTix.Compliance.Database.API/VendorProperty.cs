using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A custom property that the tenant defined for vendors.
    /// </summary>
    public class VendorProperty : DatabaseObject, ICustomProperty
    {
        [Key(true)]
        public int VendorPropertyID { get; set; }

        public string PropertyName { get; set; }

        public string DisplayName { get; set; }

        int ICustomProperty.ID
        {
            get { return VendorPropertyID; }
        }

        string ICustomProperty.Name
        {
            get { return PropertyName; }
            set { PropertyName = value; }
        }

        int ICustomProperty.ObjectTypeID
        {
            get { return 0; }
            set
            {
                if (value != 0)
                {
                    throw new NotSupportedException("The custom properties of vendors have no subtypes.");
                }
            }
        }
    }
}
