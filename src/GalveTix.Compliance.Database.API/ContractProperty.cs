/*
 * Defines one custom contract property and exposes it through ICustomProperty, mapping the
 * interface's ID, Name and ObjectTypeID onto its own columns.
 */
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A custom property that the tenant defined for contracts of one type.
    /// </summary>
    public class ContractProperty : DatabaseObject, ICustomProperty
    {
        [Key(true)]
        public int ContractPropertyID { get; set; }

        public int ContractTypeID { get; set; }

        public string PropertyName { get; set; }

        /// <summary>
        /// These members are reachable only through an ICustomProperty reference; ID is read-only
        /// because it is the generated key.
        /// </summary>
        int ICustomProperty.ID
        {
            get { return ContractPropertyID; }
        }

        string ICustomProperty.Name
        {
            get { return PropertyName; }
            set { PropertyName = value; }
        }

        int ICustomProperty.ObjectTypeID
        {
            get { return ContractTypeID; }
            set { ContractTypeID = value; }
        }
    }
}
