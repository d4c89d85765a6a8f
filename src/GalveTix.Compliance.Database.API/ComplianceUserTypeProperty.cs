using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A custom property that the tenant defined for users, which have no subtypes.
    /// </summary>
    public class ComplianceUserTypeProperty : DatabaseObject, ICustomProperty
    {
        [Key(true)]
        public int ComplianceUserTypePropertyID { get; set; }

        public string PropertyName { get; set; }

        int ICustomProperty.ID
        {
            get { return ComplianceUserTypePropertyID; }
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
                    throw new NotSupportedException("The custom properties of users have no subtypes.");
                }
            }
        }
    }
}
