using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A custom property that the tenant defined for applications, which have no subtypes.
    /// </summary>
    public class SoftwareTitleProperty : DatabaseObject, ICustomProperty
    {
        [Key(true)]
        public int SoftwareTitlePropertyID { get; set; }

        public string PropertyName { get; set; }

        int ICustomProperty.ID
        {
            get { return SoftwareTitlePropertyID; }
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
                    throw new NotSupportedException("The custom properties of applications have no subtypes.");
                }
            }
        }
    }
}
