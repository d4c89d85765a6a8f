using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A kind of SAP object (reference data), with its name resource.
    /// </summary>
    public class SAPObjectType : DatabaseObject, INameIDInfoI18N
    {
        [Key]
        public int SAPObjectTypeID { get; set; }

        public int ID { get { return SAPObjectTypeID; } }

        public string ResourceName { get; set; }

        public string DefaultValue { get; set; }
    }
}
