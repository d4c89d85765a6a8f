namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A custom property that the tenant defined for an object type: a row of one of the tables of
    /// custom properties (VendorProperty, SoftwareLicenseTypeProperty, ...), for one subtype of the
    /// objects where the type has subtypes.
    /// </summary>
    public interface ICustomProperty
    {
        /// <summary>
        /// The key of the row.
        /// </summary>
        int ID { get; }

        /// <summary>
        /// The property's name, the resource name of its display name.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// The subtype of the objects that have the property (a licence type, an asset type, ...); 0 where the object type has no subtypes.
        /// </summary>
        int ObjectTypeID { get; set; }

        /// <summary>
        /// Marks the row to be deleted by its next save.
        /// </summary>
        void DeleteFromDB();
    }
}
