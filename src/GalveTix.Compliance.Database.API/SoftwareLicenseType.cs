/*
 * A licence type row with its default value, its resource name and which kinds of allocation its
 * licences allow, also exposed as an ID, resource name and default value through INameIDInfoI18N.
 */
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A licence type: how licences of the type count their consumption.
    /// </summary>
    public class SoftwareLicenseType : DatabaseObject, INameIDInfoI18N
    {
        [Key]
        public int SoftwareLicenseTypeID { get; set; }

        public string TypeDefaultValue { get; set; }

        public string TypeResourceName { get; set; }

        public bool DoesLicenseAllowUserAllocations { get; set; }

        public bool DoesLicenseAllowVirtualApplications { get; set; }

        public bool DoesLicenseAllowComputerAllocations { get; set; }

        /// <summary>
        /// These mappings are explicit and read-only: callers see them only through an
        /// INameIDInfoI18N reference.
        /// </summary>
        int INameIDInfoI18N.ID
        {
            get { return SoftwareLicenseTypeID; }
        }

        string INameIDInfoI18N.ResourceName
        {
            get { return TypeResourceName; }
        }

        string INameIDInfoI18N.DefaultValue
        {
            get { return TypeDefaultValue; }
        }
    }
}
